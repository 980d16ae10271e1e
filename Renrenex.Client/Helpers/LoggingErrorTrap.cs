using Renrenex.Components.SignalSync.Shared;

namespace Renrenex.Client.Helpers;

/// <summary>
/// The app's SignalSync error trap: a remote call or server event that failed is logged (the browser console).
/// </summary>
public class LoggingErrorTrap : IErrorTrap
{
    #region Fields
    private readonly ILogger<LoggingErrorTrap> m_Logger;
    #endregion

    #region Constructors
    public LoggingErrorTrap(ILogger<LoggingErrorTrap> logger) => m_Logger = logger;
    #endregion

    #region Methods
    public void OnError(Exception wtf) => m_Logger.LogError(wtf, "SignalSync call failed");
    #endregion
}
