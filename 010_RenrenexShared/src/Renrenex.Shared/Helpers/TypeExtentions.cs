namespace Renrenex.Shared.Helpers;

public static class TypeExtentions
{
    /// <summary>
    /// Finds a type by its full name in the loaded assemblies.
    /// </summary>
    public static Type ToType(this string fullName)
    {
        if (string.IsNullOrWhiteSpace(fullName)) return null;
        return AppDomain.CurrentDomain.GetAssemblies().Select(fun => fun.GetType(fullName)).FirstOrDefault(fun => fun != null);
    }
}
