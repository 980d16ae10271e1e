namespace Renrenex.Components.Help.Shared
{
    // How a help document's Icon is read: the full name of an icon component, SVG markup, or an image address.
    public enum HelpDocumentIconType
    {
        Component,
        Svg,
        Image
    }
}
