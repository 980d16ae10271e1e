/*
 * Implements IErrorTrap with an error handler that ignores every reported exception.
 */
using Renrenex.Components.SignalSync.Shared;

namespace Renrenex.Components.ScanMapViewer.Client.Services
{
    public class SignalSyncErrorTrap : IErrorTrap
    {
        #region Public methods

        /// <summary>
        /// The empty body means nothing is logged or rethrown, even for null.
        /// </summary>
        public void OnError(Exception wtf)
        {
        }

        #endregion Public methods
    }
}
