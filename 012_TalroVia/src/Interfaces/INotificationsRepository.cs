using TalroVia.Models;

namespace TalroVia.Interfaces
{
    /// <summary>
    /// The Get...Table members return query text for the matching Get... call.
    /// GetNotificationsDetailReport takes the query built on GetDetailReportTable and returns a
    /// single report.
    /// </summary>
    public interface INotificationsRepository : IGenericRepository<Notification>, IBaseRepository
    {
        IEnumerable<Notification> GetNotifications(string query);

        string GetDetailTable(string Id);

        IEnumerable<NotificationDetail> GetNotificationsDetail(string query);

        string GetDetailReportTable(string Id);

        string GetGetRequestTableName();


        NotificationDetailReport GetNotificationsDetailReport(string query);



        int InsertCustom(NotificationsSendRequest request);
    }
}
