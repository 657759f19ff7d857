/*
 * AppRight pairs a numeric tag with a description. AppRights holds a plugin type and the list of
 * rights, and can serialize itself through BaseSerializer.
 */
using AlvoDex.LogoApp.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace AlvoDex.LogoApp.Models
{
    public class AppRight
    {
        public int tag { get; set; }
        public string description { get; set; }
    }
    [ClassInterface(ClassInterfaceType.None)]
    public class AppRights : BaseSerializer<AppRights>
    {
        public int plugintype { get; set; }
        public List<AppRight> rights { get; set; }
        public AppRights()
        {
            this.plugintype = 0;
            this.rights = new List<AppRight>();
        }
        /// <summary>
        /// True only when the list is non-null and non-empty. The constructor starts it empty, so
        /// this is false until rights are added.
        /// </summary>
        public Boolean HasRights()
        {
            if (rights != null && rights.Any())
            {
                return true;
            }
            else
                return false;
        }
    }
}
