using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Gui
{
    /// <summary>
    /// The web sites of the machine's IIS, read from IIS's own configuration file
    /// (%windir%\System32\inetsrv\config\applicationHost.config). A machine without IIS has no sites.
    /// </summary>
    public static class IISConfig
    {
        public class WebSite
        {
            public string Name { get; set; }

            /// <summary>Physical folder of the site's root application; empty when IIS names none.</summary>
            public string FolderPath { get; set; }

            public string Description => string.IsNullOrEmpty(FolderPath) ? Name : $"{Name} ({FolderPath})";
        }

        public static List<WebSite> GetWebSites()
        {
            var path = Environment.ExpandEnvironmentVariables(@"%windir%\System32\inetsrv\config\applicationHost.config");
            if (!File.Exists(path)) return new List<WebSite>();

            return XDocument.Load(path).Descendants("sites").Elements("site").Select(site => new WebSite
            {
                Name = (string)site.Attribute("name"),
                FolderPath = Environment.ExpandEnvironmentVariables(site.Elements("application").Where(a => (string)a.Attribute("path") == "/")
                    .Elements("virtualDirectory").Where(v => (string)v.Attribute("path") == "/")
                    .Select(v => (string)v.Attribute("physicalPath")).FirstOrDefault() ?? string.Empty)
            }).ToList();
        }
    }
}
