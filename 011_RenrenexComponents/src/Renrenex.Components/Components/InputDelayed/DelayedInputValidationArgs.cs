namespace Renrenex.Components
{
    /// <summary>
    /// Handed to InputDelayed's OnValidate / OnValidateUnique: the handler clears IsValid when Value fails its check.
    /// </summary>
    public class DelayedInputValidationArgs
    {
        public DelayedInputValidationArgs(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool IsValid { get; set; } = true;
    }
}
