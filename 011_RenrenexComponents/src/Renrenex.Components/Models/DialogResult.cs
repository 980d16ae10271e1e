/*
 * Lists dialog button sets and results; Unknown shares Cancel's value.
 */
namespace Renrenex.Components
{
    public enum DialogTypes
    {
        Cancel,
        YesNo,
        Ok,
        YesNoCancel,
        OkCancel,
        Unknown = Cancel
    }

    public enum DialogResults
    {
        Cancel,
        YesOk,
        No
    }
}
