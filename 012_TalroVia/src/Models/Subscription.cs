/*
 * Maps a mobile device's push subscription to TBLMOBILSUBSCRIPTION, keyed on ID. It holds the
 * device's arn, model, version, token and OS type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    [Table("TBLMOBILSUBSCRIPTION")]
    public class Subscription
    {
        [Key]
        [JsonPropertyName("id")]
        public string ID { get; set; }

        [JsonPropertyName("arn")]
        public string ARN { get; set; }

        [JsonPropertyName("model")]
        public string MODEL { get; set; }

        [JsonPropertyName("version")]
        public string VERSION { get; set; }

        [JsonPropertyName("token")]
        public string TOKEN { get; set; }

        [JsonPropertyName("deviceOSType")]
        public string DEVICEOSTYPE { get; set; }

        /// <summary>
        /// Kept out of JSON and settable only within the assembly, so a request body cannot choose
        /// which SSO user owns the subscription.
        /// </summary>
        [JsonIgnore]
        public int SSOUSERID { get; internal set; }
    }
}
