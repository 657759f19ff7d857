/*
 * Wraps a single PropertyInfo and reads or writes that property on any instance passed in. The
 * PropertyInfo is either looked up by name on a type or passed in directly. The NPropertyInfo
 * describing it is built once in the constructor, and the same object is returned on every call.
 */
using Dorlevel.Framework.Utils.Extensions;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Utils.Reflection
{
    [ComVisible(false)] 
    public class ReflectedPropertyAccessor : IPropertyAccessor
    {
        private PropertyInfo _property;
        private NPropertyInfo _propertyInfo;

        public ReflectedPropertyAccessor(Type type, string propertyName)
        {
            if(type.NotAssigned())
            {
                throw new ArgumentNullException("type");
            }
            
            if(propertyName.NotAssigned())
            {
                throw new ArgumentNullException("propetyName");
            }

            // GetProperty matches public properties by exact, case-sensitive name; when no
            // property matches, the check below throws.
            _property = type.GetProperty(propertyName);
            if (_property.NotAssigned())
            {
                throw new Exception(String.Format("{0} is not a property for type {1}", propertyName, type.AssemblyQualifiedName));
            }

            _propertyInfo = new NPropertyInfo() { Name = propertyName, PropertyType = _property.PropertyType };
        }

        public ReflectedPropertyAccessor(PropertyInfo property)
        {
            if(property.NotAssigned())
            {
                throw new ArgumentNullException("property");
            }

            _property = property;
            _propertyInfo = new NPropertyInfo() { Name = property.Name, PropertyType = _property.PropertyType };
        }

        public void SetValue(object instance, object value)
        {
            // GetSetMethod returns only a public setter, so properties that are read-only or have
            // a non-public setter are skipped silently.
            if(_property.GetSetMethod().Assigned())
            {
                _property.SetValue(instance, value, null);
            }
        }

        public object GetValue(object instance)
        {
            return _property.GetValue(instance, null);
        }

        public NPropertyInfo GetPropertyInfo()
        {
            return _propertyInfo;
        }
    }

}
