/*
 * Adds no members to Notification and repeats its NtMblTable attribute; the detail response uses
 * it as its item type.
 */
namespace TalroVia.Models
{
    using TalroVia.Attributes;

    [NtMblTable(".", "ID", "description")]
    public class NotificationDetail : Notification
    {
    }
}
