/*
 * Base class for the settings serializers. It caches reflection metadata for one settings type and
 * turns objects of that type into key/value data and back. GetValues and GetJsonMetadata read
 * properties through GetValue, which replaces nulls with defaults and formats dates as text.
 * SetValues writes incoming pairs through SetValue, which converts text back to each property's
 * type. A property whose type is itself a settings class is flattened: its members appear as
 * top-level keys on the way out and are routed back into the nested object on the way in.
 */
using Dorlevel.Framework.Utils.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;

namespace Dorlevel.Framework.Settings
{
    [ComVisible(false)]
    public abstract class NSettingsSerializer
    {
        /// <summary>
        /// Holds the metadata for the type passed to the constructor. Every read and write walks
        /// its Properties dictionary.
        /// </summary>
        NSettingsMetadata _metadata;

        /// <summary>
        /// Derived classes pass this as the target type when they build the object they return.
        /// </summary>
        protected Type _settingType;

        public abstract void Serialize(NSettingsBase settings);

        public abstract NSettingsBase Deserialize();

        public NSettingsSerializer(Type settingType)
        {

            _metadata = NSettingsMetadata.GetSettingMetadata(settingType);
            _settingType = settingType;
        }

        protected List<KeyValuePair<string, object>> GetValues(NSettingsBase settingsObj)
        {
            List<KeyValuePair<string, object>> ret = new List<KeyValuePair<string, object>>();

            foreach (NSettingPropertyMetadata item in _metadata.Properties.Values)
            {
                // A nested settings object adds its own properties as top-level pairs keyed by
                // their SerializeName. A nested class that holds A and B yields keys A and B, not
                // the name of the nested property.
                if (item.PropertyInfo.PropertyType.IsSubclassOf(typeof(NSettingsBase)))
                {
                    List<KeyValuePair<string, object>> retSub = new List<KeyValuePair<string, object>>();
                    NSettingsMetadata metaSub = NSettingsMetadata.GetSettingMetadata(item.PropertyInfo.PropertyType);
                    NSettingsBase othersetting = GetValue(settingsObj, item.PropertyInfo) as NSettingsBase;
                    // A null nested object adds no keys, so its settings are absent from the
                    // output rather than written as defaults.
                    if (othersetting is null) continue;
                    foreach (var itemSub in metaSub.Properties.Values)
                    {
                        retSub.Add(new KeyValuePair<string, object>(itemSub.SerializeName, GetValue(othersetting, itemSub.PropertyInfo)));
                    }
                    ret.AddRange(retSub);
                }
                else
                {
                    ret.Add(new KeyValuePair<string, object>(item.SerializeName, GetValue(settingsObj, item.PropertyInfo)));
                }
            }
            return ret;
        }

        protected List<KeyValuePair<string, object>> GetAttributes(NSettingsBase settingsObj)
        {
            List<KeyValuePair<string, object>> ret = new List<KeyValuePair<string, object>>();

            foreach (NSettingPropertyMetadata item in _metadata.Properties.Values)
            {
                var attrs = item.PropertyInfo.GetCustomAttributes(typeof(NSettingAttribute), true);
                // Only the first NSetting attribute is read, and only when its Serialize flag is
                // set. The pair is keyed by the property Name, not by SerializeName.
                if (attrs != null && attrs.Length > 0 && ((NSettingAttribute)attrs[0]).Serialize)
                {
                    var attAttr = (NSettingAttribute)attrs[0];
                    ret.Add(new KeyValuePair<string, object>(item.Name, attAttr));
                }
            }
            return ret;
        }

        protected Dictionary<string, object> GetJsonMetadata(NSettingsBase settingsObj)
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();

            foreach (NSettingPropertyMetadata item in _metadata.Properties.Values)
            {
                var attrs = item.PropertyInfo.GetCustomAttributes(typeof(NSettingAttribute), true);
                if (attrs != null && attrs.Length > 0 && ((NSettingAttribute)attrs[0]).Serialize)
                {
                    var attAttr = (NSettingAttribute)attrs[0];
                    // Unlike GetValues, this does not flatten nested settings. The value is
                    // whatever GetValue returns for the property itself.
                    ret.Add(item.Name, new NSettingJsonMetadata() { Value = GetValue(settingsObj, item.PropertyInfo), SettingAttribute = attAttr, PropertyType = item.PropertyInfo.PropertyType });
                }
            }
            return ret;
        }

        protected void SetValues(NSettingsBase settings, List<KeyValuePair<string, object>> values)
        {
            // This query is lazy and runs again for each incoming key that does not match a
            // top-level property.
            var subProperties = _metadata.Properties.Where(t => t.Value.PropertyInfo.PropertyType.IsSubclassOf(typeof(NSettingsBase)));

            foreach (var item in values)
            {
                NSettingPropertyMetadata metaItem = null;
                _metadata.Properties.TryGetValue(item.Key, out metaItem);

                // A key that names a top-level property is set directly. Otherwise it is tried
                // against every nested settings type.
                if (metaItem.Assigned())
                    SetValue(settings, metaItem.PropertyInfo, item.Value);
                else if (subProperties.Any())
                {
                    foreach (var subItem in subProperties.Select(t => t.Value))
                    {
                        var metaSub = NSettingsMetadata.GetSettingMetadata(subItem.PropertyInfo.PropertyType);
                        metaSub.Properties.TryGetValue(item.Key, out metaItem);
                        // Every nested property whose type declares the key receives the value,
                        // because the loop does not stop at the first match.
                        if (!metaItem.Assigned()) continue;
                        NSettingsBase othersetting = GetValue(settings, subItem.PropertyInfo) as NSettingsBase;
                        if (othersetting is null)
                        {
                            // If the nested object is still null, it is created and stored. Later
                            // keys for the same property then find it through GetValue and are
                            // added to it.
                            NSettingsBase newObject = Activator.CreateInstance(subItem.PropertyInfo.PropertyType) as NSettingsBase;
                            SetValue(newObject, metaItem.PropertyInfo, item.Value);
                            SetValue(settings, subItem.PropertyInfo, newObject);
                        }
                        else
                        {
                            SetValue(othersetting, metaItem.PropertyInfo, item.Value);
                            SetValue(settings, subItem.PropertyInfo, othersetting);
                        }
                    }
                }

            }
        }

        private object GetValue(NSettingsBase setting, System.Reflection.PropertyInfo pInfo)
        {
            var pType = pInfo.PropertyType;

            if (pType.IsValueType)
            {
                // Nullable<T> is unwrapped, so a null int? is reported as 0 and a DateTime? goes
                // through the date formatting below.
                if (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    pType = pType.GetGenericArguments()[0];
                }

            }

            var value = pInfo.GetValue(setting, null);
            if (value.NotAssigned()) value = GetDefault(pType);
            // Dates leave as day.month.year hours:minutes:seconds text, the same pattern that
            // SetValue parses back.
            if (Type.GetTypeCode(pType) == TypeCode.DateTime) value = ((DateTime)value).ToString("dd.MM.yyyy HH:mm:ss");
            return value;
        }

        private void SetValue(NSettingsBase setting, System.Reflection.PropertyInfo pInfo, object value)
        {
            // Nullable types are unwrapped so that conversion targets the underlying type. A null
            // value becomes that type's default, so a nullable int property is set to 0 rather
            // than null.
            Type type = GetPropertyType(pInfo.PropertyType);

            if (value.NotAssigned()) value = GetDefault(type);
            else
            {
                if (Type.GetTypeCode(type) == TypeCode.DateTime)
                {
                    System.Globalization.DateTimeFormatInfo dtfi = new System.Globalization.DateTimeFormatInfo();
                    dtfi.ShortDatePattern = "dd.MM.yyyy";
                    dtfi.LongDatePattern = "dd.MM.yyyy HH:mm:ss";

                    value = Convert.ToDateTime(value, dtfi);
                }
                else if (type.IsEnum)
                {
                    // Enum.Parse accepts the member name that ToString writes, or the member's
                    // numeric text.
                    value = Enum.Parse(type, value.ToString());
                }
                else
                {
                    // Every other type goes through Convert.ChangeType; for example, "25" becomes
                    // the int 25. Text that does not fit the target type throws.
                    value = Convert.ChangeType(value, type);
                }
            }
            pInfo.SetValue(setting, value, null);
        }

        private Type GetPropertyType(Type type)
        {
            if (type.IsPrimitive)
            {
                return type;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return type.GetGenericArguments()[0];
            }

            return type;
        }

        private static object GetDefault(Type type)
        {
            // Value types, enums included, get their zero value. Strings get an empty string, and
            // other reference types get null.
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }

            if (Type.GetTypeCode(type) == TypeCode.String)
            {
                return string.Empty;
            }

            return null;
        }
    }
}
