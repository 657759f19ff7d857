/*
 * Notification type, read state and priority, each numbered implicitly from 0 in declared order;
 * for example, Urgent is 3.
 */
namespace TalroVia.Models
{
    public enum NotificationType
    {
        Customer,

        Stock,

        Order,

        Info,

        Workflow,

        Custom
    }

    public enum NotificationStatus
    {
        UnRead,

        Read
    }

    public enum NotificationPriorty
    {
        Low,

        Normal,

        High,

        Urgent
    }
}
