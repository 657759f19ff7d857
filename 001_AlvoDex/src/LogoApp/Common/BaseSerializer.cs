/*
 * Lets a class serialize itself to JSON by naming its own type as T; a failed cast or serializer
 * error yields an empty string.
 */
using System;
using System.Runtime.InteropServices;

namespace AlvoDex.LogoApp.Common
{
    [ClassInterface(ClassInterfaceType.None)]
    public class BaseSerializer<T>
    {
        public string Serialize()
        {
            string retVal;
            try
            {
                retVal = JsonSerializer<T>.Serialize((T)(object)this);
            }
            catch (Exception)
            {
                retVal = String.Empty;
            }

            return retVal;
        }
    }
}
