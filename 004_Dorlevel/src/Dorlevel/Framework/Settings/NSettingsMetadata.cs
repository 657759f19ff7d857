using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Reflection;
using Dorlevel.Framework.Utils.Extensions;

namespace Dorlevel.Framework.Settings
{
    /// <summary>
    /// Builds and caches the list of serializable properties for each type derived from
    /// NSettingsBase. Entries are keyed by serialization name. GetSettingMetadata checks the type
    /// and looks in a shared thread-safe cache. On a miss it takes a lock, checks again and calls
    /// LoadMetadata. LoadMetadata collects public properties marked with NSettingAttribute, then
    /// adds marked interface properties whose names are still free. Nested settings types found on
    /// the way are cached as a side effect.
    /// </summary>
    sealed class NSettingsMetadata
    {
        /// <summary>
        /// Shared by all threads for the process lifetime; the static constructor creates it before
        /// first use.
        /// </summary>
        static ConcurrentDictionary<Type, NSettingsMetadata> _metadataCache;

        public Type SettingType { get; private set; }

        /// <summary>
        /// Keyed by SerializeName, not by property name.
        /// </summary>
        public Dictionary<string, NSettingPropertyMetadata> Properties;

        public NSettingsMetadata(Type type)
        {
            this.SettingType = type;
        }

        public static NSettingsMetadata GetSettingMetadata(Type settingType)
        {
            // Types not derived from NSettingsBase are rejected before any cache work.
            if (!typeof(NSettingsBase).IsAssignableFrom(settingType))
                throw new Exception(string.Format("Settings type must inherit from '{0}'", settingType.FullName));
            NSettingsMetadata settingMetadata = null;
            // The first lookup takes no lock; the lock is taken only on a miss.
            _metadataCache.TryGetValue(settingType, out settingMetadata);
            if (settingMetadata.NotAssigned())
            {
                // The second lookup inside the lock stops two threads from both loading the same
                // type. The lock is re-entrant, so the nested-type recursion in LoadMetadata on
                // the same thread does not deadlock.
                lock (_mutex)
                {
                    _metadataCache.TryGetValue(settingType, out settingMetadata);
                    if (settingMetadata.NotAssigned())
                    {
                        settingMetadata = LoadMetadata(settingType);
                        _metadataCache.TryAdd(settingType, settingMetadata);
                    }
                }
            }
            return settingMetadata;
        }

        private static NSettingsMetadata LoadMetadata(Type settingType)
        {
            var md = new NSettingsMetadata(settingType);
            md.Properties = new Dictionary<string, NSettingPropertyMetadata>();

            //setting's public properties
            var properties = md.SettingType.GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                var property = properties[i];

                // Loads and caches metadata for a nested settings type and discards the result.
                // IsSubclassOf leaves out a property typed exactly NSettingsBase.
                if (property.PropertyType.IsSubclassOf(typeof(NSettingsBase)))
                    GetSettingMetadata(property.PropertyType);
                var attr = property.GetCustomAttributes(typeof(NSettingAttribute), true);
                // Unmarked properties are skipped, and so are properties marked with Serialize =
                // false.
                if (attr.Length == 0 || !((NSettingAttribute)attr[0]).Serialize)
                    continue; //not marked with NSettingAttribute, it means it does not participate in serialization

                var ndAttribute = (NSettingAttribute)attr[0];
                var propertyMetadata = new NSettingPropertyMetadata
                {
                    Name = property.Name,
                    Type = property.PropertyType,
                    SerializeName = string.IsNullOrEmpty(ndAttribute.SerializeName) ? property.Name : ndAttribute.SerializeName,
                    PropertyInfo = property
                };
                // Dictionary.Add throws ArgumentException if two class properties resolve to the
                // same serialization name.
                md.Properties.Add(propertyMetadata.SerializeName, propertyMetadata);
            }

            //properties from interfaces
            var inheritedInterfaces = md.SettingType.GetInterfaces();
            for (int i = 0; i < inheritedInterfaces.Length; i++)
            {
                var inheritedInterface = inheritedInterfaces[i];
                properties = inheritedInterface.GetProperties();
                for (int j = 0; j < properties.Length; j++)
                {
                    var property = properties[j];
                    var attr = property.GetCustomAttributes(typeof(NSettingAttribute), true);
                    if (attr.Length == 0 || !((NSettingAttribute)attr[0]).Serialize)
                        continue; //not marked with NSettingAttribute, it means it does not participate in serialization
                    var ndAttribute = (NSettingAttribute)attr[0];
                    var propertyMetadata = new NSettingPropertyMetadata
                    {
                        Name = property.Name,
                        Type = property.PropertyType,
                        SerializeName = string.IsNullOrEmpty(ndAttribute.SerializeName) ? property.Name : ndAttribute.SerializeName,
                        PropertyInfo = property
                    };
                    // Keys already taken by class properties or earlier interfaces win, so
                    // duplicates here are dropped silently instead of throwing.
                    if (!md.Properties.ContainsKey(propertyMetadata.SerializeName))
                        md.Properties.Add(propertyMetadata.SerializeName, propertyMetadata);
                }
            }
            return md;
        }

        /// <summary>
        /// Runs before any static member is used, so _mutex and _metadataCache are never null in
        /// GetSettingMetadata.
        /// </summary>
        static NSettingsMetadata()
        {
            _mutex = new object();
            _metadataCache = new ConcurrentDictionary<Type, NSettingsMetadata>();
        }
        static object _mutex;
    }

    /// <summary>
    /// One serializable property. PropertyInfo allows the value to be read or written through
    /// reflection.
    /// </summary>
    sealed class NSettingPropertyMetadata
    {
        public string Name { get; set; }
        public Type Type { get; set; }
        public string SerializeName { get; set; }
        public PropertyInfo PropertyInfo { get; set; }
    }

    /// <summary>
    /// Pairs a setting's value with its attribute and declared type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class NSettingJsonMetadata
    {
        public object Value { get; set; }
        public NSettingAttribute SettingAttribute { get; set; }
        public Type PropertyType { get; set; }
    }
}
