namespace Renrenex.Components
{
    public enum DialogTypes
    {
        Cancel,
        YesNo,
        Ok,
        YesNoCancel,
        OkCancel,
        Unknown = Cancel,
        X = Cancel,
        OkNoCancel = YesNoCancel
    }

    public enum DialogResults
    {
        Cancel,
        YesOk,
        No
    }
}
