namespace Renrenex.Components.Channels.Shared
{
    public interface IChannelNotificationService
    {
        public Task<NotificationSetting> GetMySettings(Guid channelId);
        //Sets Emails, HubNotificatons in the channel. The rest is user defined and done locally on each device.
        public Task<bool> UpdateMySettings(Guid channelId, NotificationSetting settings);
        public Task<int> GetUnreadNotificationCount();
        public Task<bool> SetNotificationViewed(Guid notificationId);
        public Task<bool> SetAllNotificationsViewed();
        public Task<List<Notification>> PageNotifications(int page, int pageSize, bool unread);
    }
}
