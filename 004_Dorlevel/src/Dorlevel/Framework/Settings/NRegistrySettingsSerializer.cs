/*
 * Stores a settings object as named values under a subkey of a key in HKLM, and rebuilds it from
 * those values. Serialize deletes the subkey, recreates it empty and writes each name/value pair
 * that the base GetValues returns. Deserialize reads every value under the subkey and passes them
 * to the base SetValues on a new instance of _settingType. The parent key must already exist in
 * either direction; this class never creates it.
 */
using System;
using System.Collections.Generic;
using Dorlevel.Framework.Utils.Extensions;
using Microsoft.Win32;

namespace Dorlevel.Framework.Settings
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NRegistrySettingsSerializer : NSettingsSerializer
    {
        /// <summary>
        /// Path of the parent key, relative to HKLM.
        /// </summary>
        string _registryKey;
        /// <summary>
        /// Name of the subkey that holds one value per setting.
        /// </summary>
        string _settingKey;
        public NRegistrySettingsSerializer(Type settingsType, string registryKey, string settingsKey) : base(settingsType)
        {
            this._registryKey = registryKey;
            this._settingKey = settingsKey;
        }

        public override void Serialize(NSettingsBase settings)
        {
            // Opens the key with write access, so the process needs write rights on that HKLM key.
            var rKey = Registry.LocalMachine.OpenSubKey(this._registryKey, true);
            if (rKey.NotAssigned())
                throw new Exception(string.Format("Could not find '{0}' registry key under HKLM", this._registryKey));

            try
            {
                // Deleting first drops values that are no longer in the settings. The false
                // argument makes a missing subkey no error, but a subkey that has child subkeys
                // makes DeleteSubKey throw InvalidOperationException.
                rKey.DeleteSubKey(this._settingKey, false);
                rKey.Flush();
                var rSettingKey = rKey.CreateSubKey(this._settingKey);
                try
                {
                    var values = GetValues(settings);
                    foreach (var setting in values)
                        rSettingKey.SetValue(setting.Key, setting.Value);
                }
                finally
                {
                    // The inner finally closes the subkey even when a SetValue throws part-way,
                    // which leaves only some values written.
                    rSettingKey.Close();
                }
            }
            finally
            {
                rKey.Close();
            }
        }

        public override NSettingsBase Deserialize()
        {
            var rKey = Registry.LocalMachine.OpenSubKey(this._registryKey, false);
            if (rKey.NotAssigned())
                throw new Exception(string.Format("Could not find '{0}' registry key under HKLM", this._registryKey));

            try
            {
                // A missing settings subkey returns null rather than throwing, unlike a missing
                // parent key.
                var rSettingKey = rKey.OpenSubKey(this._settingKey);
                if (rSettingKey.NotAssigned())
                    return null;
                try
                {
                    // Needs a public parameterless constructor on _settingType, or Activator
                    // throws.
                    NSettingsBase settings = (NSettingsBase)Activator.CreateInstance(this._settingType);
                    List<KeyValuePair<string, object>> vals = new List<KeyValuePair<string, object>>();
                    // Values come back as the objects the registry returns for their stored kinds,
                    // and SetValues must accept them.
                    foreach (var valueName in rSettingKey.GetValueNames())
                        vals.Add(new KeyValuePair<string, object>(valueName, rSettingKey.GetValue(valueName)));

                    this.SetValues(settings, vals);

                    return settings;
                }
                finally
                {
                    rSettingKey.Close();
                }
            }
            finally
            {
                rKey.Close();
            }
        }
    }
}
