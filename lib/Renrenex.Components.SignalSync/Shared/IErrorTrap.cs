namespace Renrenex.Components.SignalSync.Shared
{
    // Told of every remote call or server event that failed.
    public interface IErrorTrap
    {
        void OnError(Exception wtf);
    }
}
