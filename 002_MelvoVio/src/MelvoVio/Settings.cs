/*
 * Keeps the service configuration in settings.json beside the executable, serialized with
 * JavaScriptSerializer. Load returns a default instance when the file is missing. In that case
 * every flag below keeps its initializer value and ServicePort is 0.
 */
using System;
using System.IO;
using System.Web.Script.Serialization;

namespace MelvoVio
{
    public class MySettings : AppSettings<MySettings>
    {
        public int ServicePort { get; set; }

        /// <summary>
        /// Master switch: Utils.Log writes nothing unless this flag and the flag for that log type
        /// are both true.
        /// </summary>
        public bool SaveLog { get; set; } = false;

        public bool SaveOperationLog { get; set; } = false;

        public bool SaveMethodLog { get; set; } = false;

        public bool SaveExceptionLog { get; set; } = false;

        public bool DebugMode { get; set; } = false;

        public string SSOServiceURL { get; set; }

        public string ConnectionString { get; set; }

        /// <summary>
        /// Where the Python and R runtimes are. Left out, they are the Python64 (python38.dll) and
        /// R64 folders that the setup unpacks beside the service.
        /// </summary>
        public string PythonHome { get; set; }

        public string PythonDll { get; set; }

        /// <summary>
        /// Utils looks for the R binaries under bin\x64 inside this folder.
        /// </summary>
        public string RHome { get; set; }
    }

    public class AppSettings<T> where T : new()
    {
        public void Save()
        {
            // Serializes the runtime type of this object, so a MySettings instance saves all of
            // its properties. Any existing file is overwritten.
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\settings.json", new JavaScriptSerializer().Serialize(this));
        }

        public static void Save(T pSettings)
        {
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\settings.json", new JavaScriptSerializer().Serialize(pSettings));
        }

        public static T Load()
        {
            T t = new T();
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\settings.json"))
            {
                t = new JavaScriptSerializer().Deserialize<T>(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "\\settings.json"));
            }

            return t;
        }
    }
}
