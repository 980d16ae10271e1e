using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared;

/// <summary>
/// The property's value must be unique; the check itself is the input's OnValidateUnique callback.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class UniqueAttribute : ValidationAttribute
{
    public override bool IsValid(object value) => true;
}
