namespace TalroVia.Models
{
    /// <summary>
    /// Pairs a notification id with its report data as a single string.
    /// </summary>
    public class NotificationDetailReport
    {
        public string id { get; set; }

        public string reportData { get; set; }
    }
}
