/*
 * Ties a derived client service to the server's shared SignalSync hub, with traffic in both
 * directions. The constructor builds one HubConnection with a bearer token and automatic
 * reconnect. It binds the derived class's On handlers to server events and can start connecting at
 * once. CallRemoteEndpoint starts a connect when the connection is down and none is running, waits
 * for it, then invokes the hub. Failures of calls and event handlers go to the IErrorTrap.
 * ConnectionStateChanged fires after a successful connect and on reconnecting, reconnected and
 * closed.
 */
namespace Renrenex.Components.SignalSync.Client.Services
{
    #region Include
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
    using Microsoft.AspNetCore.SignalR.Client;
    using Microsoft.Extensions.Logging;
    using Microsoft.JSInterop;
    using Renrenex.Components.SignalSync.Shared;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    #endregion

    // Client end of a SignalSync service. All services share one hub on the server: a remote call is sent as
    // Call(service name from [SignalSyncService], method name of the calling method, arguments), and an event the
    // server fires under a name is handed to the derived class's private method On<name>.
    public abstract class SignalSyncBaseClientService : IDisposable
    {
        #region Fields
        public const string c_HubPath = "signalsync";
        public const string c_CallMethod = "Call";

        private IErrorTrap m_ErrorTrap;
        private ILogger m_Logger;
        private HubConnection m_Connection;
        /// <summary>
        /// The pending or last connect. It starts completed, so with autoConnect off the first
        /// remote call starts the connect. Connect catches its own errors, so awaiting this never
        /// throws, and a failed connect leaves the state Disconnected for the next call to retry.
        /// </summary>
        private Task m_Connecting = Task.CompletedTask;
        private string m_ServiceName;
        #endregion

        #region Properties
        /// <summary>
        /// Only Connected counts: Connecting and Reconnecting both report false.
        /// </summary>
        public bool IsConnected => m_Connection.State == HubConnectionState.Connected;

        public event EventHandler ConnectionStateChanged;
        #endregion

        #region Constructors
        protected SignalSyncBaseClientService(IErrorTrap errorTrap, AuthenticationStateProvider authStateProvider, HttpClient httpClient, ILogger logger, NavigationManager navigationManager, IAccessTokenProvider tokenProvider, IJSRuntime jsRuntime, bool autoConnect)
        {
            m_ErrorTrap = errorTrap;
            m_Logger = logger;
            // A derived class without [SignalSyncService] gets null here, and reading Name then
            // throws in the constructor.
            m_ServiceName = GetType().GetCustomAttribute<SignalSyncServiceAttribute>().Name;

            m_Connection = new HubConnectionBuilder()
                .WithUrl(new Uri(httpClient.BaseAddress, c_HubPath), fun => fun.AccessTokenProvider = async () => (await tokenProvider.RequestAccessToken()).TryGetToken(out AccessToken l_Token) ? l_Token.Value : null)
                .WithAutomaticReconnect()
                .Build();
            m_Connection.Reconnecting += fun => RaiseConnectionStateChanged();
            m_Connection.Reconnected += fun => RaiseConnectionStateChanged();
            m_Connection.Closed += fun => RaiseConnectionStateChanged();

            // server events: On<Event>(args) handlers, not the local *_UpdatePending ones
            foreach (MethodInfo l_Handler in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Where(fun => fun.Name.StartsWith("On") && !fun.Name.Contains('_')))
                m_Connection.On(l_Handler.Name[2..], l_Handler.GetParameters().Select(fun => fun.ParameterType).ToArray(), fun => HandleServerEvent(l_Handler, fun));

            if (autoConnect)
                m_Connecting = Connect();
        }
        #endregion

        #region Methods
        /// <summary>
        /// [CallerMemberName] fills method with the calling wrapper's name, so a wrapper named
        /// GetScanners invokes the server method GetScanners. The arguments travel packed in one
        /// object array.
        /// </summary>
        protected Task<TR> CallRemoteEndpoint<T1, TR>(T1 arg1, [CallerMemberName] string method = "") => CallRemoteEndpoint<TR>([arg1], method);

        protected Task<TR> CallRemoteEndpoint<T1, T2, TR>(T1 arg1, T2 arg2, [CallerMemberName] string method = "") => CallRemoteEndpoint<TR>([arg1, arg2], method);

        protected Task<TR> CallRemoteEndpoint<T1, T2, T3, TR>(T1 arg1, T2 arg2, T3 arg3, [CallerMemberName] string method = "") => CallRemoteEndpoint<TR>([arg1, arg2, arg3], method);

        // Runs the server service's method; a failure goes to the error trap and gives default.
        protected async Task<TR> CallRemoteEndpoint<TR>(object[] args, [CallerMemberName] string method = "")
        {
            try
            {
                // Calls made while a connect is pending all await the same task instead of
                // starting more. In Reconnecting the state is not Disconnected, so no connect
                // starts and the invoke fails into the error trap.
                if (m_Connecting.IsCompleted && m_Connection.State == HubConnectionState.Disconnected)
                    m_Connecting = Connect();
                await m_Connecting;
                return await m_Connection.InvokeAsync<TR>(c_CallMethod, m_ServiceName, method, args);
            }
            catch (Exception wtf)
            {
                m_ErrorTrap.OnError(wtf);
                // This is null or zero or false for TR, so a caller cannot tell a failed call from
                // such a result.
                return default;
            }
        }

        private async Task Connect()
        {
            try
            {
                await m_Connection.StartAsync();
                // HubConnection raises no event for a first successful start, so it is announced
                // here.
                RaiseConnectionStateChanged();
            }
            catch (Exception wtf)
            {
                m_Logger.LogError(wtf, "SignalSync service {Service} could not connect", m_ServiceName);
                m_ErrorTrap.OnError(wtf);
            }
        }

        private Task RaiseConnectionStateChanged()
        {
            ConnectionStateChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        private async Task HandleServerEvent(MethodInfo handler, object[] args)
        {
            try
            {
                // A handler that returns no Task finishes inside Invoke. A returned Task is
                // awaited, so its exceptions also reach the trap. A synchronous throw arrives
                // wrapped in TargetInvocationException.
                if (handler.Invoke(this, args) is Task l_Task)
                    await l_Task;
            }
            catch (Exception wtf)
            {
                m_ErrorTrap.OnError(wtf);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The connection's disposal is started but not awaited, so Dispose returns before the
            // connection has closed.
            if (disposing)
                _ = m_Connection.DisposeAsync();
        }
        #endregion
    }
}
