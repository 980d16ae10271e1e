/*
 * A thin SignalSync client: the SignalSyncService attribute names the server service, and each
 * SignalSyncRemoteMethod method passes its arguments in order to the inherited CallRemoteEndpoint
 * and returns that task, with no state kept here.
 */
namespace Renrenex.Components.Channels.Client.Services
{
    #region Include
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
    using Microsoft.Extensions.Logging;
    using Microsoft.JSInterop;
    using Renrenex.Components.Channels.Shared;
    using Renrenex.Components.SignalSync.Client.Services;
    using Renrenex.Components.SignalSync.Shared;
    #endregion

    // The system channels (one per identifier, e.g. "project-12345") and their messages, on the server's "Channel" service.
    [SignalSyncService("Channel")]
    public class ChannelClientService : SignalSyncBaseClientService, IChannelClientService
    {
        #region Constructors
        /// <summary>
        /// Every dependency goes unchanged to the base service, followed by a fixed true; the class
        /// adds nothing else.
        /// </summary>
        public ChannelClientService(IErrorTrap errorTrap, AuthenticationStateProvider authStateProvider, HttpClient httpClient, ILogger<ChannelClientService> logger, NavigationManager navigationManager, IAccessTokenProvider tokenProvider, IJSRuntime jsRuntime) : base(errorTrap, authStateProvider, httpClient, logger, navigationManager, tokenProvider, jsRuntime, true)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Uses the typed overload: three strings in parameter order, with Channel as the result
        /// type.
        /// </summary>
        [SignalSyncRemoteMethod]
        public Task<Channel> GetSystemChannel(string name, string description, string channelIdentifier) => CallRemoteEndpoint<string, string, string, Channel>(name, description, channelIdentifier);

        /// <summary>
        /// The nine arguments go as one collection in parameter order, with userId and emailAddress
        /// included even when null, so reordering the parameters changes what each position
        /// carries.
        /// </summary>
        [SignalSyncRemoteMethod]
        public Task<Message> SendSystemMessage(string name, string description, string channelIdentifier, string message, List<MessageTag> tags, bool tagChannel, string subType, string? userId = null, string? emailAddress = null) =>
            CallRemoteEndpoint<Message>([name, description, channelIdentifier, message, tags, tagChannel, subType, userId, emailAddress]);
        #endregion
    }
}
