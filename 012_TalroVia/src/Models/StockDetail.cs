/*
 * Gives the full view of one stock item. It holds the item's identity, prices, VAT rates,
 * currency, group code and five special codes. It also holds two nested lists: the stock in each
 * warehouse and the conversions between units. StockDetail has no key or table attribute, so it is
 * a response shape only.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class StockDetail
    {
        [JsonPropertyName("id")]
        public string ID { get; set; }

        [JsonPropertyName("code")]
        public string CODE { get; set; }

        [JsonPropertyName("name")]

        public string NAME { get; set; }

        /// <summary>
        /// Kept as an int here, while Stock uses the StockType enum under the same JSON name, so
        /// the numeric values must line up.
        /// </summary>
        [JsonPropertyName("type")]

        public int TYPE { get; set; }

        [JsonPropertyName("quantity")]
        public double QUANTITY { get; set; }


        [JsonPropertyName("lastPurchasePrice")]
        public double LASTPURCHASEPRICE { get; set; }

        [JsonPropertyName("lastSalePrice")]
        public double LASTSALEPRICE { get; set; }

        [JsonPropertyName("averagePrice")]
        public double AVERAGEPRICE { get; set; }

        /// <summary>
        /// The prices above are in this currency.
        /// </summary>
        [JsonPropertyName("currency")]

        public Currency currency { get; set; }

        [JsonPropertyName("salesVAT")]
        public double SALESVAT { get; set; }

        [JsonPropertyName("purchaseVAT")]
        public double PURCHASEVAT { get; set; }

        [JsonPropertyName("groupCode")]
    
        public string GROUPCODE { get; set; }

        [JsonPropertyName("specialCode1")]
        public string SPECIALCODE1 { get; set; }

        [JsonPropertyName("specialCode2")]
        public string SPECIALCODE2 { get; set; }

        [JsonPropertyName("specialCode3")]
        public string SPECIALCODE3 { get; set; }

        [JsonPropertyName("specialCode4")]
        public string SPECIALCODE4 { get; set; }

        [JsonPropertyName("specialCode5")]
        public string SPECIALCODE5 { get; set; }

        /// <summary>
        /// Nothing here sets the nested lists, so they stay null unless the JSON or the caller
        /// fills them.
        /// </summary>
        [JsonPropertyName("wareHouses")]

        public List<WareHouse> wareHouses { get; set; }

        [JsonPropertyName("unitConverts")]

        public List<UnitConvert> unitConverts { get; set; }
    }

}
