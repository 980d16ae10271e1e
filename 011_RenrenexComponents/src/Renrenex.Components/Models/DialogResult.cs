namespace Renrenex.Components
{
    public enum DialogTypes
    {
        Cancel,
        YesNo,
        Ok,
        YesNoCancel,
        OkCancel
    }

    public enum DialogResults
    {
        Cancel,
        YesOk,
        No
    }
}
