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
    /// <summary>
    /// e-Arşiv belgelerinin xml/zip'i, e-Arşiv ayarları (TBLEIMZAREG, EARSIVSETTINGS) ve e-Arşiv servisi
    /// </summary>
    [ComVisible(false)]
    public class EArsivHelper
    {
        private static readonly EArsivHelper _instance;
        private TBLEIMZAREG _earsivSettings;

        private EFaturaServiceBase _serviceBase;
        private string _earsivCompany;
        private int _earsivEntity;

        static EArsivHelper()
        {
            _instance = new EArsivHelper();
        }

        public static EArsivHelper Instance
        { get { return _instance; } }

        public string GetArsivXmlByInckeyno(int arsivInckeyNo)
        {
            var dataObj = new EArsivRepository().GetEArsiv(arsivInckeyNo);
            if (dataObj == null || dataObj.XMLBYTES == null) { return string.Empty; }
            using (var rms = new MemoryStream(dataObj.XMLBYTES))
            using (var memoryStream = new MemoryStream())
            using (var zipFile = ZipFile.Read(rms))
            {
                zipFile.First().Extract(memoryStream);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        public string SaveArsivZip(int arsivInckeyNo, string zipFilePath)
        {
            var dataObj = new EArsivRepository().GetEArsiv(arsivInckeyNo);
            if (dataObj == null || dataObj.XMLBYTES == null) { return string.Empty; }
            var constPath = $"{dataObj.UUID}.zip";
            if (zipFilePath.EndsWith(constPath, StringComparison.InvariantCultureIgnoreCase))
                constPath = string.Empty;
            var pathFile = Path.Combine(zipFilePath, constPath);

            File.WriteAllBytes(pathFile, dataObj.XMLBYTES);
            return pathFile;
        }

        public TBLEIMZAREG GetEArchiveSettings(string company, int entity)
        {
            _earsivSettings = new EImzaRepository().Get("EARSIVSETTINGS", company, entity, -1);
            if (_earsivSettings == null)
                throw new System.Exception("E-Arşiv ayarlari bulunamadi");
            return _earsivSettings;
        }

        internal EFaturaServiceBase GetEArchiveService(string company, int entity)
        {
            if (_earsivSettings == null || _earsivCompany != company || _earsivEntity != entity)
            {
                GetEArchiveSettings(company, entity);
                _earsivCompany = company;
                _earsivEntity = entity;
                _serviceBase = null;
            }

            if (_serviceBase != null)
            {
                _serviceBase.Login();
                return _serviceBase;
            }

            _serviceBase = new LogoService(Environment.UserDomainName.Equals("HQDOMAIN", StringComparison.InvariantCultureIgnoreCase), 0)
            { SignatureSettings = _earsivSettings };
            _serviceBase.Login();
            return _serviceBase;
        }
    }
}
