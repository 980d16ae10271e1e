namespace Renrenex.Components.Channels.Shared
{
    public enum ChannelType
    {
        TownSquare, //One in the system, all can participate must be invited even if it public
        Global, //Every user has access to this channel, the administrator  set this.
        Public, // although private to open for all. Only administrator can rename or delete.
        Private,// System will manage the access of these channels if a person is invited on not.
        System, //For when it is a programic channel. Users can receive the Messages but not arbe to send into the channel.
        Client //Dives into Active Directory Group assigned to the client, giving access to all teammates

    }
}
