/*
 * Describes one stock movement line: the order date, quantity, price and unit, with its item code
 * and name, plus its activity type, currency, document and warehouse. It is tagged with NtMblTable
 * keyed on "ID" with the names "CODE" and "NAME".
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using TalroVia.Attributes;

namespace TalroVia.Models;

[NtMblTable(".","ID",new string[]{"CODE","NAME"})]    
public class StockTransaction
{
    [JsonPropertyName("id")]
    public string id { get; set; }
    [JsonPropertyName("orderDate")]
    public DateTime orderDate { get; set; }
    [JsonPropertyName("quantity")]
    public double quantity { get; set; }
    [JsonPropertyName("code")]
    public string code { get; set; }
    [JsonPropertyName("name")]
    public string name { get; set; }
    [JsonPropertyName("type")]
    public string type { get; set; }
    [JsonPropertyName("unit")]
    public string unit { get; set; }
    [JsonPropertyName("price")]
    public double price { get; set; }

    // These last four have no JsonPropertyName, so their JSON names come from the serializer's
    // defaults or naming policy, not from a fixed name.
    public string activityType { get; set; }
    public Currency currency { get; set; }
    public NetDocument document { get; set; }
    public WareHouse warehouse { get; set; }

}
