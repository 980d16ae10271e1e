namespace Renrenex.Components.SignalSync.Shared
{
    // Marks a client service method that runs the server service method of the same name.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SignalSyncRemoteMethodAttribute : Attribute
    {
    }
}
