/*
 * Declares two connection settings that derived settings classes inherit: a root URL and a service
 * address. Each is a plain string property whose NSetting attribute gives its category, display
 * text and the key used when it is serialized.
 */
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Settings
{
    [ComVisible(false)]
    public abstract class NBaseSettings : NSettingsBase
    {
        private string _baseURL;
        [NSetting(NSettingType.Connection, Category = "Uygulama", Description = "Uygulama için kök url adresi", SerializeName = "BaseUrl", DisplayName = "Kök Url Adresi")]
        public string BaseURL
        {
            get { return _baseURL; }
            set { _baseURL = value; }
        }

        private string _ajmServiceAddr;
        [NSetting(NSettingType.Connection, Category = "Uygulama", Description = "AJM Servis Adresi", SerializeName = "AjmServiceAddr", DisplayName = "AJM Servis Adresi")]
        public string AjmServiceAddr
        {
            get { return _ajmServiceAddr; }
            set { _ajmServiceAddr = value; }
        }
    }
}
