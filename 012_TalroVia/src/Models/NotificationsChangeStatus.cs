namespace TalroVia.Models
{
    /// <summary>
    /// One status change: the notification id and the status to set.
    /// </summary>
    public class NotificationsChangeStatus
    {
        public string Id { get; set; }
        public NotificationStatus Status { get; set; }
    }
}
