namespace Dorlevel.Framework.Utils.Reflection
{
    /// <summary>
    /// Reads and writes one property of an object.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IPropertyAccessor
    {
        void SetValue(object instance, object value);

        object GetValue(object instance);

        NPropertyInfo GetPropertyInfo();
    }
}
