/*
 * Serves one shared instance, built in the static constructor, that loads records through
 * EMustahsilRepository to return their zipped XML as text or save it as a file, and supplies a
 * service client per company and entity. GetEMustService caches the settings, company, entity and
 * client in instance fields shared by all callers, and rebuilds the client when the company or
 * entity changes.
 */
using EFatura.Base;
using Ionic.Zip;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace EFatura.Utility
{
    [ComVisible(false)]
    public class EMustahsilHelper
    {
        private static readonly EMustahsilHelper _instance;
        private TBLEIMZAREG _emustSettings;

        private EFaturaServiceBase _serviceBase;
        private string _emustCompany;
        private int _emustEntity;


        static EMustahsilHelper()
        {
            _instance = new EMustahsilHelper();
        }

        public static EMustahsilHelper Instance
        { get { return _instance; } }


        public string GetEMustXmlByInckeyno(int mustInckeyNo)
        {
            EMustahsilRepository _eMustahsilRepository = new EMustahsilRepository();
            var dataObj = _eMustahsilRepository.GetEMustahsil(mustInckeyNo);
            if (dataObj == null) { return string.Empty; }
            if (dataObj.XMLBYTES == null) { return string.Empty; }
            byte[] resultBytes;
            // XMLBYTES is a zip archive; only its first entry is extracted and read as UTF-8.
            // First() throws on an archive with no entries.
            using (MemoryStream rms = new MemoryStream(dataObj.XMLBYTES))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (ZipFile zipFile = ZipFile.Read(rms))
                    {
                        zipFile.First().Extract(memoryStream);
                        resultBytes = memoryStream.ToArray();
                    }
                }
            }

            return Encoding.UTF8.GetString(resultBytes);
        }

        public string SaveMustahsilZip(int mustInckeyNo, string zipFilePath)
        {
            EMustahsilRepository _eMustahsilRepository = new EMustahsilRepository();
            var dataObj = _eMustahsilRepository.GetEMustahsil(mustInckeyNo);
            if (dataObj == null || dataObj.XMLBYTES == null) { return string.Empty; }
            var constPath = $"{dataObj.UUID}.zip";
            // zipFilePath may be a folder or a path already ending in "<UUID>.zip", ignoring case:
            // with UUID abc, "C:\out" gives "C:\out\abc.zip", while "C:\out\ABC.zip" is kept as is
            // because Path.Combine returns the first path when the second is empty.
            if (zipFilePath.EndsWith(constPath, StringComparison.InvariantCultureIgnoreCase))
                constPath = string.Empty;
            var pathFile = Path.Combine(zipFilePath, constPath);

            File.WriteAllBytes(pathFile, dataObj.XMLBYTES);
            return pathFile;
        }

        public TBLEIMZAREG GetEMustSettings(string company, int entity)
        {
            EImzaRepository _eSignRepository = new EImzaRepository();
            // A missing settings record throws rather than returning null, and the loaded record
            // is kept for GetEMustService.
            _emustSettings = _eSignRepository.Get("EMUSTSETTINGS", company, entity, -1);
            if (_emustSettings == null)
                throw new System.Exception("E-Müstahsil ayarlari bulunamadi");
            return _emustSettings;
        }

        internal EFaturaServiceBase GetEMustService(string company, int entity)
        {
            // A change of company or entity reloads the settings and drops the cached client so it
            // is rebuilt with them.
            if (_emustSettings == null || _emustCompany != company || _emustEntity != entity)
            {
                GetEMustSettings(company, entity);
                _emustCompany = company;
                _emustEntity = entity;
                _serviceBase = null;
            }

            // Only a reused client gets Login called here.
            if (_serviceBase != null)
            {
                _serviceBase.Login();
                return _serviceBase;
            }

#pragma warning disable CS0612
            // The first argument is true only when the user's domain name equals "HQDOMAIN",
            // ignoring case.
            _serviceBase = new LogoService(Environment.UserDomainName.Equals("HQDOMAIN", StringComparison.InvariantCultureIgnoreCase), 0)
            { SignatureSettings = _emustSettings };
#pragma warning restore CS0612

            return _serviceBase;
        }
    }
}
