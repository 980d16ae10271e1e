namespace Renrenex.Shared;

/// <summary>
/// Marks a property the interactive table may filter on.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ITFilterableAttribute : Attribute
{
}
