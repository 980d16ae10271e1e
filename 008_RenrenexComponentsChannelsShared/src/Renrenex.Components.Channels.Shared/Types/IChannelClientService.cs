/*
 * Contract for getting a system channel by name, description and identifier, and for sending
 * tagged messages into it.
 */
namespace Renrenex.Components.Channels.Shared
{
    public interface IChannelClientService
    {
        public Task<Channel> GetSystemChannel(string name, string description, string channelIdentifier);
        public Task<Message> SendSystemMessage(string name, string description, string channelIdentifier, string message, List<MessageTag> tags, bool tagChannel, string subType, string? userId = null, string? emailAddress = null);
    }
}
