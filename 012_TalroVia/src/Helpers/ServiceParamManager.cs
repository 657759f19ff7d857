/*
 * Holds process-wide service settings through a lazily created singleton reached via Self. The
 * constructor sets defaults, which last until Load replaces them from a UTF-8 JSON file or Update
 * swaps in another instance. Param, Update and Load's assignment share lockPrms, so a reader gets
 * either the old or the new object as a whole.
 */
using System;
using System.Text;
using TalroVia.Models;


namespace TalroVia.Helpers
{
    public class ServiceParamManager
    {
        /// <summary>
        /// Guards only the creation of spm; lockPrms separately guards the prms reference.
        /// </summary>
        private static object lockMe = new object();
        private static ServiceParamManager spm;
        private ServiceParams prms;
        private static object lockPrms = new object();

        public TaskParams CustomCache { get; set; }

        public static ServiceParamManager Self
        {
            get
            {
                // The outer check skips locking once created, and the inner check stops two racing
                // threads from each building an instance.
                if (spm == null)
                {
                    lock (lockMe)
                    {
                        if (spm == null)
                            spm = new ServiceParamManager();
                    }
                }
                return spm;
            }
        }

        public ServiceParamManager()
        {
            prms = new ServiceParams()
            {
                LogErrors = true,
                LogInfo = true,
                LogVerbose = true,
                LogDebug = false,
                LogWarning = false,
                LogFatal = false,
                AccessTokenTimeOut = 5,
                RefreshTokenTimeOut = 10,
                CheckIDMTokenEveryRequest = false
            };
            // Kept apart from prms, so Load and Update do not replace it.
            CustomCache = new TaskParams();
        }
        public ServiceParams Param
        {
            get
            {
                lock (lockPrms)
                {
                    // The lock covers only reading the reference; callers then share the same
                    // object.
                    return prms;
                }
            }
        }
        public void Update(ServiceParams _param)
        {
            lock (lockPrms)
            {
                prms = _param;
            }
        }
        /// <summary>
        /// Returns false if the file is missing or deserialization throws, and true without
        /// changing prms if the text fails isAssigned.
        /// </summary>
        public bool Load(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                // The read sits outside the try, so an I/O error here propagates instead of
                // returning false.
                var jsonRaw = System.IO.File.ReadAllText(filePath, System.Text.Encoding.UTF8);
                try
                {
                    if (jsonRaw.isAssigned())
                    {
                        lock (lockPrms)
                        {
                            prms = NtMblJSonSerializer<ServiceParams>.DeSerialize(jsonRaw);
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        public bool Save(string filePath)
        {
            try
            {
                // Overwrites the file, and any exception gives false.
                System.IO.File.WriteAllText(filePath, prms.Serialize());
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
