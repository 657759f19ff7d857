/*
 * Turns a list of users of the types userEfat and userEIrs into two delimited text files in the
 * system temp folder for bulk loading. CreateFileForBulkInsert removes duplicate entries and
 * recreates both files empty. It then routes each remaining user by type to one writer, and
 * AddToNewLine formats one record per line. The caller receives the temp folder path and finds the
 * files there under their fixed names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Dorlevel.EFatura.DataObjects.Entity;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    [ComVisible(false)]
    public class UserListRepository:BaseRepository
    {

        public void WritoToFile(StreamWriter pFileWriter, string pLine)
        {
            pFileWriter.WriteLine(pLine);
        }

        public void DeleteFile(string pFilePAth)
        {
            if (File.Exists(pFilePAth))
                File.Delete(pFilePAth);
        }

        /// <summary>
        /// Recreating the file empty matters because the writers below open it in append mode; an
        /// existing file would otherwise keep its old lines.
        /// </summary>
        public void CreateFile(string pFilePAth)
        {
            if (File.Exists(pFilePAth))
            {
                DeleteFile(pFilePAth);
            }

            File.Create(pFilePAth).Close();
        }

        public string CreateFileForBulkInsert(FatIrsUserList usrList)
        {
            // Returns an empty string when there is nothing to write, otherwise the temp folder
            // path.
            if (usrList == null || usrList.FatIrsUsers == null || usrList.FatIrsUsers.Length == 0)
                return string.Empty;

            // Users are grouped by alias compared case-insensitively, identifier and type, and
            // only the last entry of each group is kept. Example: aliases Urn:A and urn:a with the
            // same identifier and type collapse into the later entry. The query runs lazily, so a
            // null Alias throws when the foreach below enumerates it.
            var list = from u in usrList.FatIrsUsers
                       group u by new
                       {
                           Alias = u.Alias.ToLowerInvariant(),
                           u.Identifier,
                           u.FatIrsUserType
                       }
                           into k
                           select k;

            var newUsrList = new FatIrsUserList();
            var userList = new List<FatIrsUser>();

            foreach (var l in list)
            {
                var last = l.Last();
                userList.Add(last);
            }
            newUsrList.FatIrsUsers = userList.ToArray();
            if (newUsrList.FatIrsUsers.Length == 0)
                return string.Empty;
            string tempFolder = Path.GetTempPath();
            try
            {
                var users = newUsrList.FatIrsUsers;
                string efatPath = Path.Combine(tempFolder, "GIBUserList_EFat.txt");
                CreateFile(efatPath);
                string eirsPath = Path.Combine(tempFolder, "GIBUserList_EIrs.txt");
                CreateFile(eirsPath);
                var sbEfat = new StringBuilder();
                var sbEirs = new StringBuilder();

                using (var sw_eFat = new StreamWriter(efatPath, true))
                using (var sw_eiRs = new StreamWriter(eirsPath, true))
                {

                for (int i = 0; i < users.Length; i++)
                {
                    FatIrsUser row = users[i];
                    // Users of any other type take part in the grouping but are written to neither
                    // file.
                    if (row.FatIrsUserType == IrsFatUserEnum.userEfat)
                    {
                        AddToNewLine(sw_eFat, sbEfat, row);
                    }
                    else if (row.FatIrsUserType == IrsFatUserEnum.userEIrs)
                    {
                        AddToNewLine(sw_eiRs, sbEirs, row);
                    }
                }
                sw_eFat.Close();
                sw_eiRs.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return tempFolder;
        }

        private void AddToNewLine(StreamWriter pFileWriter, StringBuilder sb, FatIrsUser user)
        {
            // Writes Identifier, Alias, Title, Type, the registration date as yyyy-MM-dd, then the
            // constants 0 and E, joined by the separator, as one line.
            var separator = "-|@@|-";
            sb.Clear();
            sb.Append(user.Identifier);
            sb.Append(separator);
            sb.Append(user.Alias);
            sb.Append(separator);
            // Titles longer than 190 characters are converted and cut to 190; shorter ones are
            // only converted. Tabs and line breaks are then stripped so a title cannot split a
            // record across lines.
            var title = user.Title.Length > 190 ? user.Title.ConvertFromTurkish().Substring(0, 190) : user.Title.ConvertFromTurkish();
            title = title.Replace("\t", "").Replace("\n", "").Replace("\r", "");
            sb.Append(title);
            sb.Append(separator);
            sb.Append(user.Type);
            sb.Append(separator);
            sb.Append(Convert.ToDateTime(user.RegisterTime).ToString("yyyy-MM-dd"));
            sb.Append(separator);
            sb.Append("0");
            sb.Append(separator);
            sb.Append("E");
            WritoToFile(pFileWriter, sb.ToString());
        }
    }
}
