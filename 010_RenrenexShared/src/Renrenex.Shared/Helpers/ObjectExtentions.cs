/*
 * Compares objects property by property and writes sequences out as CSV. Equal handles nulls and
 * then hands class instances other than strings to IsClassEqual. IsClassEqual walks their public
 * properties and calls Equal again only on value-type, enum and string properties, so nested
 * object properties are never compared. ToCSV builds a header from the first item's property names
 * and one quoted line per item, and ToCSVDownload encodes that text as UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Renrenex.Shared
{
    public static class ObjectExtentions
    {
        /// <summary>
        /// Returns true when both values are null and false when only one is. Otherwise class
        /// instances other than strings go to IsClassEqual, and everything else (DateTime, strings,
        /// enums, numbers) is compared with Equals on the runtime type.
        /// </summary>
        public static bool Equal<T>(this T source, T comparer, bool allowSetToNull = false)
        {
            bool l_NotEqual = false;
            if(source != null || comparer != null)
            {
                if (source == null && comparer !=null)
                {
                    l_NotEqual = true;
                }
                else if (source != null && comparer == null)
                {
                    l_NotEqual = true;
                }
                else if (source != null && comparer != null)
                {
                    Type l_Type = source.GetType();
                    if (l_Type.IsClass == true && l_Type.IsEnum == false && l_Type.Equals(typeof(string)) == false)
                    {
                        l_NotEqual = !source.IsClassEqual(comparer);
                    }
                    else if(l_Type.Equals(typeof(DateTime)) == true)
                    {
                        l_NotEqual = !source.Equals(comparer);
                    }
                    else if(source.Equals(comparer) == false)
                    {
                        l_NotEqual = true;
                    }
                }
            }
            else if(source != null && comparer == null && allowSetToNull == true)
            {
                l_NotEqual = true;
            }

            return !l_NotEqual;
        }

        /// <summary>
        /// Starts from true and overwrites the result with each compared property's outcome,
        /// stopping at the first mismatch. It skips properties named HasChanges, properties the
        /// comparer's type lacks and getters that throw. Two objects that differ only in a
        /// child-object property therefore count as equal, and any exception outside the loop body
        /// also yields true.
        /// </summary>
        public static bool IsClassEqual<T>(this T source, T comparer)
        {
            try
            {
                bool l_Return = true;
                Type l_SourceType = source.GetType();
                Type l_ComparerType = comparer.GetType();
                foreach (var l_Property in l_SourceType.GetProperties())
                {
                    if (l_Property.Name != "HasChanges")
                    {
                        if ((l_Property.PropertyType.IsClass == false || l_Property.PropertyType.IsEnum == true || l_Property.PropertyType.Equals(typeof(string)) == true))
                        {
                            try
                            {
                                object l_SourceValue = l_Property.GetValue(source);
                                System.Reflection.PropertyInfo l_ComparerProperty = l_ComparerType.GetProperty(l_Property.Name);

                                if (l_ComparerProperty != null)
                                {
                                    object l_ComparerValue = l_ComparerProperty.GetValue(comparer);

                                    l_Return = l_SourceValue.Equal(l_ComparerValue);
                                }
                            }
                            catch (System.Reflection.TargetInvocationException ex)
                            { 
                                // System.Reflection.TargetInvocationException: Indexes are not supported by this property.
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }

                    if(!l_Return)
                    {
                        break;
                    }
                }

                return l_Return;
            }

            catch
            {
            }

            return true;
        }

        /// <summary>
        /// An empty or null CSV, from an empty source or a null first item, gives a one-byte array
        /// holding zero rather than an empty array.
        /// </summary>
        public static Byte[] ToCSVDownload<T>(this IEnumerable<T> source)
        {
            var l_Csv = ToCSV(source);

            if(l_Csv == null || l_Csv.Length == 0)
            {
                return new byte[1];
            }

            return Encoding.UTF8.GetBytes(l_Csv);
        }

        /// <summary>
        /// Returns null when the sequence is empty or its first element is null; the sequence is
        /// enumerated twice, once for the first item and once for the rows.
        /// </summary>
        public static string ToCSV<T> (this IEnumerable<T> source)
        {
            var l_First = source.FirstOrDefault();
            if (l_First != null)
            {
                var l_StringBuilder = new StringBuilder();

                var l_Properties = new List<string>();

                // Columns come from the first item's runtime type, so an item of another type
                // fills only the columns whose names it shares and leaves the rest empty.
                foreach (var l_Property in l_First.GetType().GetProperties())
                {
                    l_Properties.Add(l_Property.Name);
                }
                l_StringBuilder.AppendLine(String.Join(",", l_Properties.ToArray()));

                foreach (var l_Item in source)
                {
                    var l_Data = new List<string>();

                    Type l_Type = l_Item.GetType();

                    foreach (var l_Value in l_Properties)
                    {
                        // Indexed properties are excluded here, so a column named after an indexer
                        // on the header type is written as an empty field.
                        var l_PropertyInfo = l_Type.GetProperties().FirstOrDefault(p => p.Name == l_Value && p.GetIndexParameters().Length == 0);
                        object l_Detail = l_PropertyInfo != null ? l_PropertyInfo.GetValue(l_Item) : null;

                        if (l_Detail != null)
                        {
                            // Every field is quoted and inner quotes are doubled, so He said "hi"
                            // becomes "He said ""hi""", and commas or line breaks stay inside the
                            // field.
                            l_Data.Add("\"" + l_Detail.ToString().Replace("\"", "\"\"") + "\"");
                        }
                        else
                        {
                            l_Data.Add("\"\"");
                        }
                    }

                    l_StringBuilder.AppendLine(String.Join(",", l_Data.ToArray()));
                }

                string l_Return = l_StringBuilder.ToString();
                l_StringBuilder = null;
                return l_Return;
            }

            return null;
        }
    }
}
