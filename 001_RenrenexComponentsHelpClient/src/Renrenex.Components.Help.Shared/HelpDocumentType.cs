namespace Renrenex.Components.Help.Shared
{
    // A document shown in the editor, or a file under /helpfs/ to download.
    public enum HelpDocumentType
    {
        Document,
        File
    }
}
