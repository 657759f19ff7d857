/*
 * Attribute that holds a serialization name and a Serialize flag. The flag defaults to true.
 */
using System;

namespace Dorlevel.Framework.Settings
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NSettingSerializeAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Serialize;
        public NSettingSerializeAttribute(string Name)
        {
            this.Name = Name;
            this.Serialize = true;
        }
    }
}
