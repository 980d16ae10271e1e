namespace Renrenex.Components.Help.Shared
{
    public static class HelpGlobals
    {
        // the help file share is served under /{RootFolderName}fs/
        public const string RootFolderName = "help";
    }
}
