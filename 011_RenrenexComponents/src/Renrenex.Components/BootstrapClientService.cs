namespace Renrenex.Components
{
    /// <summary>
    /// Injected by DropDown, which calls none of its members.
    /// </summary>
    public class BootstrapClientService
    {
    }
}
