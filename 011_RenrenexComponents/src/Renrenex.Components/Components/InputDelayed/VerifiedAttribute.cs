using System.ComponentModel.DataAnnotations;

namespace Renrenex.Components
{
    /// <summary>
    /// The property's value must pass a check; the check itself is InputDelayed's OnValidate callback.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class VerifiedAttribute : ValidationAttribute
    {
        public override bool IsValid(object value) => true;
    }
}
