// Stand-in for the Channels backend (not part of this program, see README): the "Channel" SignalSync service,
// holding the system channels and their messages in memory.
using Renrenex.Components.Channels.Shared;

namespace Renrenex.Server.SignalSync;

public class ChannelHubService : SignalSyncHubService
{
    private static readonly List<Channel> m_Channels = new();

    public Task<Channel> GetSystemChannel(string name, string description, string channelIdentifier)
    {
        lock (m_Channels)
        {
            Channel l_Channel = m_Channels.FirstOrDefault(fun => fun.SystemIdentifier == channelIdentifier);
            if (l_Channel == null)
            {
                m_Channels.Add(l_Channel = new Channel { Id = Guid.NewGuid(), Created = DateTime.UtcNow, Name = name, Description = description, SystemIdentifier = channelIdentifier, ChannelType = ChannelType.System });
            }
            return Task.FromResult(l_Channel);
        }
    }

    public async Task<Message> SendSystemMessage(string name, string description, string channelIdentifier, string message, List<MessageTag> tags, bool tagChannel, string subType, string userId, string emailAddress)
    {
        Channel l_Channel = await GetSystemChannel(name, description, channelIdentifier);
        var l_Message = new Message(userId, emailAddress) { Id = Guid.NewGuid(), ChannelId = l_Channel.Id, ChannelName = l_Channel.Name, ChannelType = l_Channel.ChannelType, Body = message, Tags = tags, TagChannel = tagChannel, SubType = subType };
        lock (m_Channels)
        {
            l_Channel.Messages.Add(l_Message);
            l_Channel.LastUpdated = l_Message.Created;
        }
        return l_Message;
    }
}
