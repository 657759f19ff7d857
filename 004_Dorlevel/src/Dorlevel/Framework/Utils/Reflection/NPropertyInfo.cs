/*
 * Plain holder that pairs a property's name with its type; ReflectedPropertyAccessor fills one in
 * its constructor and returns it from GetPropertyInfo.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Utils.Reflection
{
    [ComVisible(false)] 
    public class NPropertyInfo
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private System.Type _propertyType;
        public System.Type PropertyType
        {
            get { return _propertyType; }
            set { _propertyType = value; }
        }
    }
}
