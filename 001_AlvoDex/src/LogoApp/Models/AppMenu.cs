/*
 * Plain data for one app menu entry: its type, tag, parent program id and parent id, name and
 * image.
 */
using AlvoDex.LogoApp.Common;

namespace AlvoDex.LogoApp.Models
{
    public class AppMenu 
    {
        public int type { get; set; }
        public int tag { get; set; }
        public string parentprogid { get; set; }
        public int parentid { get; set; }
        public string name { get; set; }
        public string image { get; set; }
    }
}
