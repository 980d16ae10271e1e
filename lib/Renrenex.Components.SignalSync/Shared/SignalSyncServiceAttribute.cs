namespace Renrenex.Components.SignalSync.Shared
{
    // Names the server service a SignalSync client service calls.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SignalSyncServiceAttribute : Attribute
    {
        public SignalSyncServiceAttribute(string name) => Name = name;

        public string Name { get; }
    }
}
