/*
 * Reflection helpers that find types and instance methods carrying a given attribute, and read an
 * attribute placed on an enum member.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Renrenex.Shared
{
    public static class AttributeExtentions
    {
        /// <summary>
        /// Scans every type in every assembly loaded in the current AppDomain at the time of the
        /// call and matches inherited attributes as well. Assemblies loaded later are not included.
        /// </summary>
        public static Type[] GetClassesWithAttribute(this Type attributeType)
        {
            return AppDomain.CurrentDomain
                .GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .Where(t => t.GetCustomAttribute(attributeType, true) != null)
                .ToArray();
        }

        /// <summary>
        /// Looks at the runtime type of the object, not the declared type. It includes public and
        /// non-public instance methods but skips static methods.
        /// </summary>
        public static MethodInfo[] GetMethodsWithAttribute<TAttribute>(this object classType)
            where TAttribute : Attribute
        {

            return classType
                .GetType()
                .GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(fun => fun.GetCustomAttribute(typeof(TAttribute), true) != null)
                .ToArray();
        }
        public static TAttribute GetAttribute<TAttribute>(this Enum value)
                where TAttribute : Attribute
        {
            // Finds the enum constant whose value equals the given value. For an unnamed value
            // such as (Color)99, no field matches and default is returned, which is null for an
            // attribute class.
            FieldInfo fi = value.GetType().GetFields().FirstOrDefault(tField => tField.IsLiteral && tField.GetValue(null).Equals(value));
            if (fi == null)
            {
                return default(TAttribute);
            }
 
            // Returns null when the matched member lacks the attribute.
            return fi.GetCustomAttribute(typeof(TAttribute)) as TAttribute;
        }
    }
}
