/*
 * Builds a new instance of the source's runtime type through its parameterless constructor, then
 * hands it the source's m_PropertyValues through SetDictionary.
 */
using System.Diagnostics.CodeAnalysis;

namespace Renrenex.Shared
{
    public static class RenrenexExtensions
    {
        public static T Clone<T>(this T source) where T : Observable
        {
            var l_Return = source.GetType().GetConstructor(new Type[0]).Invoke(new object[0]) as T;

            l_Return.SetDictionary(source.m_PropertyValues);

            return l_Return;
        }
    }
}
