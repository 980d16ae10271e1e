namespace Renrenex.Shared;

/// <summary>
/// A change to a property with this attribute raises Observable.UpdatePending once auto update is enabled.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class AutoUpdateAttribute : Attribute
{
}
