/*
 * Attribute that marks a property as a setting and carries its display and serialization options.
 * Its fields are JSON-serializable, so they can travel with settings data. NSettingsMetadata reads
 * Serialize and SerializeName from it.
 */
using Newtonsoft.Json;
using System;

namespace Dorlevel.Framework.Settings
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NSettingAttribute : Attribute
    {
        [JsonProperty]
        public NSettingType Type;

        [JsonProperty]
        public string Category;

        [JsonProperty]
        public string Description;

        [JsonProperty]
        public bool Visible = true;

        [JsonProperty]
        public bool Readonly = false;

        /// <summary>
        /// When false, NSettingsMetadata skips the property, so it is neither written nor read.
        /// </summary>
        [JsonProperty]
        public bool Serialize = true;

        /// <summary>
        /// Null or empty means the property name is used as the key.
        /// </summary>
        [JsonProperty]
        public string SerializeName;

        [JsonProperty]
        public string DisplayName;

        [JsonProperty]
        public bool Required = false;

        [JsonProperty]
        public string DefaultValue = string.Empty;
        /// <summary>
        /// The parameterless form uses NSettingType.Default.
        /// </summary>
        public NSettingAttribute() : this(NSettingType.Default) { }

        public NSettingAttribute(NSettingType type)
        {
            this.Type = type; 
            this.Visible = true;
            this.Readonly = false;
            // Properties that set no Category get this fixed category.
            this.Category = "Ayarlar";
            this.Serialize = true;
            this.DefaultValue = string.Empty;
        }
    }
}
