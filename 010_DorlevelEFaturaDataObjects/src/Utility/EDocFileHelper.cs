/*
 * Keeps one shared list of temporary file paths and deletes those files on request or when the
 * instance is finalized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Dorlevel.EFatura.DataObjects.Utility
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EDocFileHelper
    {
        private List<string> listFiles;

        private static readonly EDocFileHelper _instance;
        static EDocFileHelper()
        {
            _instance = new EDocFileHelper();
        }

        ~EDocFileHelper()
        {
            DeleteTempFiles();
        }

        public static EDocFileHelper Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Creates the list on first use; a path already listed is ignored, and that comparison is
        /// exact and case-sensitive.
        /// </summary>
        public void AddTempFile(string filePath)
        {
            if (listFiles == null)
            {
                listFiles = new List<string>();
            }
            if (!listFiles.Contains(filePath))
            {
                listFiles.Add(filePath);
            }
        }

        /// <summary>
        /// Deletes each listed file that still exists, then drops every entry, whether or not its
        /// file was there. Entries are removed after the loop because changing a list inside its
        /// own foreach throws. If File.Delete throws, no entry is removed.
        /// </summary>
        public void DeleteTempFiles()
        {
            if (listFiles != null)
            {
                List<string> deletedFiles = new List<string>();
                foreach (string strItem in listFiles)
                {
                    if (File.Exists(strItem))
                    {
                        File.Delete(strItem);
                        deletedFiles.Add(strItem);
                    }
                    else
                    {
                        deletedFiles.Add(strItem);
                    }
                }

                foreach (string delItem in deletedFiles)
                {
                    listFiles.Remove(delItem);
                }
            }
        }

    }
}
