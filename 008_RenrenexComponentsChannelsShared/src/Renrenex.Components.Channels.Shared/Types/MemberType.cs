namespace Renrenex.Components.Channels.Shared
{
    public enum MemberType
    {
        Guest, // can only view a public channel until invited. Cannot Create. Observer.
        Member, // cna view a public channel, need to be invited for a private channel. Can Create
        Owner // can Rename and delete a channel
    }
}
