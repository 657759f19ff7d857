/*
 * Reads settings from two XML files located relative to the executing assembly, and asks the host
 * for license information through a serialized request. Every method catches all exceptions and
 * returns an empty string. The one exception is the ConnectionType setting, which falls back to
 * "rest" when it is empty or cannot be read.
 */
using System;
using System.IO;                                                                                                                         
using System.Reflection;
using System.Xml;
using AlvoDex.LogoApp.Models;                                                                                                                 
                                                                                                                                         
namespace AlvoDex.Helper                                                                                                       
{                                                                                                                                        
    public static class ConfigHelpers
    {
        public static string GetAppSettings(string key)
        {
            var value = string.Empty;
            try
            {
                // The settings file is resolved next to the executing assembly, not the working
                // directory, so it has to sit in the same folder as the DLL.
                var filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "appSettings.xml");

                var xDoc = new XmlDocument();
                // A null XmlResolver stops the loader from fetching external entities or DTDs
                // referenced by the file.
                xDoc.XmlResolver = null;
                xDoc.Load(filePath);

                // The key is placed into the XPath as an attribute match. If no add element
                // matches, SelectSingleNode yields null and the chained access throws. Control
                // then lands in the catch, which returns an empty string, or "rest" for
                // ConnectionType.
                value = xDoc.SelectSingleNode($"/appSettings/add[@key='{key}']").Attributes["value"].Value;
                if (key == "ConnectionType" && value == "")
                    value = "rest";
            }
            catch (Exception ex)
            {
                if (key == "ConnectionType")
                    return "rest";
            }
            return value;
        }

        public static string GetLicenseKey()
        {
            var result = string.Empty;
            try
            {
                var filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Climbs two directory levels above the assembly folder; an assembly in X\A\B
                // resolves to X\.
                var path = Path.GetFullPath(Path.Combine(filePath, "..\\..\\"));

                var xmlPath = Path.Combine(path, "LogoUserForm.xml");

                var xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(xmlPath);
                // The key is the val attribute of the v element with id 1 under values/form. A
                // missing file, node or attribute throws, and the method returns an empty string.
                var val = xDoc.SelectSingleNode("values/form/v[@id=1]");

                result = val.Attributes["val"].Value;
            }
            catch (Exception ex)
            {
            }
            return result;
        }

        public static string GetLicenseKey_Dorlevel()
        {
            try
            {
                // Sends a config request of type licenseinfo to the host as serialized text and
                // returns whatever text comes back. Any failure yields an empty string.
                var result = Logic.host.GetConfig(new WidgetConfigReq {type = "licenseinfo"}.Serialize());
                return result;
            }
            catch (Exception ex)
            {

            }

            return string.Empty;
        }
    }
}
