using System;
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Types
{
    /// <summary>
    /// One shared instance of T per process, made on the first call to Instance().
    /// </summary>
    [ComVisible(false)]
    public class NSingleton<T> where T : new()
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(() => new T());

        public static T Instance()
        {
            return _instance.Value;
        }
    }
}
