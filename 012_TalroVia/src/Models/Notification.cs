/*
 * Models a user notification that is both a JSON payload and a row of the TBLMOBILNOTIFICATION
 * table. SSOUSERID and COMPANY carry no JSON name attribute, so they default to their C# names,
 * while Document is serialized but left out of the table by NotMapped. GetTitle picks a display
 * title from the notification type.
 */
namespace TalroVia.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Text.Json.Serialization;
    using TalroVia.Attributes;

    [Table("TBLMOBILNOTIFICATION")]
    [NtMblTable(".", "ID", "description")]
    public class Notification
    {
        [Key]
        [JsonPropertyName("id")]
        public string ID { get; set; }

        public string SSOUSERID { get; set; }

        public string COMPANY { get; set; }

        [JsonPropertyName("date")]
        public DateTime DATE { get; set; }

        [JsonPropertyName("description")]
        public string DESCRIPTION { get; set; }

        /// <summary>
        /// The enum properties serialize as numbers unless a string enum converter is configured.
        /// </summary>
        [JsonPropertyName("priority")]
        public NotificationPriorty PRIORITY { get; set; }

        [JsonPropertyName("status")]
        public NotificationStatus STATUS { get; set; }

        [JsonPropertyName("type")]
        public NotificationType NOTIF_TYPE { get; set; }

        [JsonPropertyName("pdf_filename")]
        public string PDF_FILENAME { get; set; }

        [JsonPropertyName("document")]
        [NotMapped]
        public NotificationDocument Document { get; set; }

        /// <summary>
        /// Only Workflow gets its own title; every other type, including values outside the enum,
        /// keeps the default title assigned first.
        /// </summary>
        public string GetTitle()
        {
            string returnValue = "Zentra ERP Mobil";
            switch (NOTIF_TYPE)
            {
                case NotificationType.Workflow:
                    returnValue = "İş Akış Onayı";
                    break;
                case NotificationType.Customer:
                    break;
                case NotificationType.Stock:
                    break;
                case NotificationType.Order:
                    break;
                case NotificationType.Info:
                    break;
                case NotificationType.Custom:
                    break;
                default:
                    break;
            }
            return returnValue;
        }
    }
}
