/*
 * Wraps DotNetZip (Ionic.Zip) for the e-invoice code. Single-entry archives are written to disk
 * from a file or a string. Archives held in byte arrays are read back either as their first entry,
 * as all entries tagged by extension, or onto a folder after a path check. Archives on disk can be
 * extended or created empty by path. The extraction methods also write fixed progress markers
 * through EFaturaRepository.InsertLog.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorlevel.EFatura.Utility
{
    [ComVisible(false)]
    public static class ZipOperations
    {
        /// <summary>
        /// The entry is named after the source file alone, without its folder. The whole source is
        /// read into memory first, and any existing archive at zipFilePath is replaced.
        /// </summary>
        public static void ZipFile(string sourceFilePath,string zipFilePath)
        {
            if (File.Exists(zipFilePath))
            {
                File.Delete(zipFilePath);
            }
            using (MemoryStream outputStream = new MemoryStream(File.ReadAllBytes(sourceFilePath)))
            {
                using (FileStream zipFile = new FileStream(zipFilePath, FileMode.Create))
                {
                    using (ZipFile zip = new ZipFile())
                    {
                        zip.AddEntry(new FileInfo(sourceFilePath).Name, outputStream);
                        zip.Save(zipFile);
                    }
                }
            }
        }
        /// <summary>
        /// Stores the string as UTF-8 without a byte order mark. The entry name is the archive's
        /// file name with every ".zip" replaced by ".xml", so "inv.zip" holds "inv.xml"; a name
        /// without ".zip" is used unchanged.
        /// </summary>
        public static void ZipContent(string content, string zipFilePath)
        {
            using (MemoryStream outputStream = new MemoryStream(Encoding.UTF8.GetBytes(content)))
            {
                using (FileStream zipFile = new FileStream(zipFilePath, FileMode.Create))
                {
                    using (ZipFile zip = new ZipFile())
                    {
                        zip.AddEntry(new FileInfo(zipFilePath).Name.Replace(".zip",".xml"), outputStream);
                        zip.Save(zipFile);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the raw UTF-16 code units, two bytes per char in machine byte order, rather than
        /// using a text encoding such as UTF-8; for example, "ab" gives 4 bytes.
        /// </summary>
        public static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }
        /// <summary>
        /// Returns the decompressed bytes of the first entry only and ignores any other entries. An
        /// archive with no entries makes First throw.
        /// </summary>
        public static byte[] Extract(byte[] data)
        {
            using (var outputStream = new MemoryStream(data))
            {
                // The markers are written in order, so the last one in the log shows which step a
                // failing call reached.
                Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog("GetUserList-2.1");
                using (var ms = new MemoryStream())
                {
                    Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog("GetUserList-2.2");
                    using (var zip = Ionic.Zip.ZipFile.Read(outputStream))
                    {
                        Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog("GetUserList-2.3");
                        zip.ParallelDeflateThreshold = -1;
                        zip.First().Extract(ms);
                        Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog("GetUserList-2.4");
                        var result = ms.ToArray();
                        Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog("GetUserList-2.5");
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true after extracting. Any exception, including a bad archive or an entry that
        /// fails the path check, is logged by its message and turned into false. Existing files are
        /// overwritten.
        /// </summary>
        public static bool ExtracttoFile(byte[] data,string extractPath)
        {
            try
            {
                Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog("GetUserList-2.1");
                var outputStream = new MemoryStream(data);
                using (var zip = Ionic.Zip.ZipFile.Read(outputStream))
                {
                    Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog("GetUserList-2.2");
                    // Every entry is checked before any file is written, so one bad path aborts
                    // the whole extraction with nothing extracted.
                    foreach (ZipEntry entry in zip.Entries)
                    {
                        if (!IsInsideFolder(extractPath, entry.FileName))
                        {
                            throw new InvalidDataException("Archive entry path is outside the extraction folder: " + entry.FileName);
                        }
                    }
                    zip.ExtractAll(extractPath, ExtractExistingFileAction.OverwriteSilently);
                    Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog("GetUserList-2.3");
                }
                return true;
            }
            catch (Exception ex)
            {
                Dorlevel.EFatura.DataObjects.Repository.EFaturaRepository.InsertLog(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Resolves both paths to full form and tests a prefix; the trailing separator keeps base
        /// "C:\out" from matching "C:\out2\x". With that base, "sub/a.xml" gives "C:\out\sub\a.xml"
        /// (inside) and "../x.txt" gives "C:\x.txt" (outside). A null or empty base means the
        /// current directory, and the comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string entryName)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string target = Path.GetFullPath(Path.Combine(root, entryName));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns every entry with its name and bytes, typed by extension regardless of case: .xml
        /// as Xml, .xslt and .xsl as Xslt, and anything else or no extension as UnKnown. All
        /// contents are held in memory at once.
        /// </summary>
        public static List<ZipContent> ExtractAll(byte[] data)
        {
            List<ZipContent> content=new List<ZipContent>();
            using (var outputStream = new MemoryStream(data))
            {
                using (var zip = Ionic.Zip.ZipFile.Read(outputStream))
                {
                    foreach (ZipEntry entry in zip.Entries)
                    {
                        using (var ms = new MemoryStream())
                        {
                            entry.Extract(ms);
                            ZipContentType fileType;
                            switch (Path.GetExtension(entry.FileName)?.ToLowerInvariant())
                            {
                                case ".xml":
                                    fileType = ZipContentType.Xml;
                                    break;
                                case ".xslt":
                                    fileType = ZipContentType.Xslt;
                                    break;
                                case ".xsl":
                                    fileType = ZipContentType.Xslt;
                                    break;
                                default:
                                    fileType = ZipContentType.UnKnown;
                                    break;
                            }
                            ms.Position = 0;
                            content.Add(new ZipContent
                            {
                                FileName = entry.FileName,
                                ContentBytes = ms.ToArray(),
                                Type = fileType
                            });
                        }
                    }
                }
            }
            GC.Collect();
            return content;
        }

        /// <summary>
        /// Opens the archive at zipFilePath, adds one entry from the bytes under fileName, and
        /// saves it back to the same path.
        /// </summary>
        public static void AddToZip(byte[] fileBytes,string fileName,string zipFilePath)
        {
            using (ZipFile zip = new ZipFile(zipFilePath))
            {
                zip.AddEntry(fileName, fileBytes);
                zip.Save(zipFilePath);
            }
        }

        /// <summary>
        /// Creates an empty archive under a new GUID name in the temp folder, so the returned path
        /// already holds a valid zip. If that fails, it falls back to Path.GetTempFileName, which
        /// yields an empty .tmp file rather than a zip.
        /// </summary>
        public static string GetTempZipFileName()
        {
            try
            {
                string path = Path.Combine(Path.GetTempPath(), string.Format("{0}.zip", Guid.NewGuid()));
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                using (FileStream zipFile = new FileStream(path, FileMode.Create))
                {
                    using (ZipFile zip = new ZipFile())
                    {
                        zip.Save(zipFile);
                    }
                }
                return path;
            }
            catch (Exception)
            {
                return Path.GetTempFileName();
            }
        }
    }
}
