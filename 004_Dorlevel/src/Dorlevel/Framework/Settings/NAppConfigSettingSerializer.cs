/*
 * Saves a settings object to an XML file laid out like an appSettings section, and loads it back.
 * Serialize flattens the object into key/value pairs with GetValues and turns each value into a
 * string. It then writes one add element per pair. Deserialize reads those elements and builds a
 * new instance of the setting type. It passes the string pairs to SetValues, which converts them
 * to the property types. Both methods use the path given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;


namespace Dorlevel.Framework.Settings
{
    [ComVisible(false)]
    public class NAppConfigSettingSerializer : NSettingsSerializer
    {
        string
              _fileName;

        public NAppConfigSettingSerializer(Type type, string fileName)
            : base(type)
        {
            _fileName = fileName;
        }

        public override void Serialize(NSettingsBase settings)
        {
            List<KeyValuePair<string, object>> values = GetValues(settings);
            AppConfig appConfig = new AppConfig();

            foreach (var item in values)
            {
                // GetValues has already swapped null strings for empty strings, and value types
                // cannot be null. A property of another reference type that holds null would make
                // ToString throw here.
                appConfig.Items.Add(new AppConfigItem { Key = item.Key, Value = item.Value.ToString() });
            }

            // GetDirectoryName returns an empty string for a bare file name, so a directory is
            // created only when the path names one that does not exist yet.
            if (!string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(_fileName)) && !System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(_fileName)))
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_fileName));

            using (XmlWriter xmlWriter = XmlWriter.Create(_fileName))
            {
                XmlSerializer xmlSer = new XmlSerializer(typeof(AppConfig));
                // A single empty namespace stops the serializer from adding xsi and xsd
                // declarations to the root element.
                XmlSerializerNamespaces xmlNamespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] { XmlQualifiedName.Empty });
                xmlSer.Serialize(xmlWriter, appConfig, xmlNamespaces);
                xmlWriter.Flush();
                xmlWriter.Close();
            }
        }

        public override NSettingsBase Deserialize()
        {
            AppConfig appConfig = null;
            using (XmlReader xmlReader = XmlReader.Create(_fileName))
            {
                XmlSerializer xmlSer = new XmlSerializer(typeof(AppConfig));
                appConfig = (AppConfig)xmlSer.Deserialize(xmlReader);
            }

            // The setting type needs a public parameterless constructor. Keys that are absent from
            // the file leave their properties as that constructor set them.
            NSettingsBase obj = (NSettingsBase)Activator.CreateInstance(_settingType);

            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
            foreach (var item in appConfig.Items)
            {
                values.Add(new KeyValuePair<string, object>(item.Key, item.Value));
            }

            SetValues(obj, values);

            return obj;

        }

        [XmlRoot("appSettings")]
        public class AppConfig
        {
            public AppConfig()
            {
                Items = new List<AppConfigItem>();
            }

            [XmlElement("add")]
            public List<AppConfigItem> Items
            {
                get;
                set;
            }
        }

        public class AppConfigItem
        {
            [XmlAttribute("key")]
            public string Key
            {
                get;
                set;
            }

            [XmlAttribute("value")]
            public string Value
            {
                get;
                set;
            }
        }
    }
}
