/*
 * Wraps a list of DetailBranchDisplay entries, read and written under the JSON key DetailSettings;
 * the list itself may be null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Entity
{
    [ComVisible(false)]
    public class DetailBranches
    {
        [JsonProperty()]
        public List<DetailBranchDisplay> DetailSettings { get; set; }
    }
}
