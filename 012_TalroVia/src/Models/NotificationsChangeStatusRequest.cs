/*
 * A batch of status changes; since the class is itself a list, it travels as a plain JSON array.
 */
namespace TalroVia.Models
{
    using System.Collections.Generic;

    public class NotificationsChangeStatusRequest : List<NotificationsChangeStatus>
    {
    }
}
