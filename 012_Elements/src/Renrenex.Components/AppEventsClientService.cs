namespace Renrenex.Components
{
    /// <summary>
    /// The application's events service: PageTabsClientService takes it in and keeps it; no member of it is called yet.
    /// </summary>
    public class AppEventsClientService
    {
    }
}
