/*
 * Keeps one shared list of temporary file paths and deletes those files on request or when the
 * instance is finalized. AddTempFile records a path once; DeleteTempFiles removes every listed
 * file that exists and drops its entry either way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EFatura.Enums;
using EFatura.Utility;

namespace Dorlevel.EFatura.DataObjects.Utility
{
    public class EDocFileHelper
    {
        private List<string> listFiles;

        private static readonly EDocFileHelper _instance = new EDocFileHelper();

        /// <summary>
        /// An empty static constructor keeps C# from marking the type beforefieldinit, so _instance
        /// is created on first access to the class.
        /// </summary>
        static EDocFileHelper() { }

        ~EDocFileHelper()
        {
            this.DeleteTempFiles();
        }

        public static EDocFileHelper Instance
        {
            get
            {
                return _instance;
            }
        }

        public void AddTempFile(string filePath)
        {
            NetLogger logger = new NetLogger();
            if (this.listFiles == null)
            {
                listFiles = new List<string>();
            }

            // The duplicate check is an exact, case-sensitive string match, so the same file under
            // different casing is listed twice.
            if (!this.listFiles.Contains(filePath))
            {
                logger.Log("Silinecek dosya listesine ekleniyor:" + filePath, LogType.Info);
                this.listFiles.Add(filePath);
            }
        }

        public void DeleteTempFiles()
        {
            NetLogger logger = new NetLogger();
            if (listFiles != null)
            {
                // Paths to drop are collected first because removing from listFiles inside its own
                // foreach would throw InvalidOperationException.
                List<string> fileRemoveList = new List<string>();
                foreach (var item in listFiles)
                {
                    if (File.Exists(item))
                    {
                        logger.Log("Dosya siliniyor: " + item, LogType.Info);
                        File.Delete(item);
                        fileRemoveList.Add(item);
                    }
                    else
                    {
                        // A path whose file is already gone is dropped from the list too.
                        fileRemoveList.Add(item);
                    }
                }

                foreach (var fl in fileRemoveList)
                    listFiles.Remove(fl);
            }
        }
    }
}
