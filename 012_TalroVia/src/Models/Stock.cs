/*
 * Gives the short list view of a stock item: its id, code, name, type, quantity and unit. It is
 * tagged with NtMblTable keyed on "ID" with the names "CODE" and "NAME".
 */
using TalroVia.Attributes;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    [NtMblTable(".","ID",new string[]{"CODE","NAME"})]    
    public class Stock
    {
        // ID is both the entity key and the JSON "id".
        [JsonPropertyName("id")]
        [Key]
        public  string ID { get; set; }

        [JsonPropertyName("code")]
        public  string CODE { get; set; }

        [JsonPropertyName("name")]
        public  string NAME { get; set; }

        // Typed as the StockType enum here, while StockDetail keeps the same JSON "type" as a
        // plain int.
        [JsonPropertyName("type")]
        public  StockType TYPE { get; set; }

        [JsonPropertyName("quantity")]
        public  double QUANTITY { get; set; }

        [JsonPropertyName("unit")]
        public  string UNIT { get; set; }
    }
}
