/*
 * Plain JSON-bound record of one branch entry: a user name, a password, optional download and send
 * branch numbers, and a Guid string, each of which may be null.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Entity
{
    [ComVisible(false)]
    public class DetailBranchDisplay
    {
        [JsonProperty()]
        public string User { get; set; }
        [JsonProperty()]
        public string Password { get; set; }
        [JsonProperty()]
        public short? DownloadBranch { get; set; }
        [JsonProperty()]
        public short? SendBranch { get; set; }
        [JsonProperty()]
        public string Guid { get; set; }
    }
}
