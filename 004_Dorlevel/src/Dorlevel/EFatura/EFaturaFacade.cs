/*
 * Assigning RegistryKey sets up the facade for one company and entity. The key is split into a
 * company name and a numeric entity id. Registry data from NRegistry supplies the program
 * directory and the connection string, and the repository layer is configured for that company's
 * database. Signature, e-archive and EMustahsilHelper settings are then loaded and EnvelopeHelper
 * is configured. BranchId and ModuleId should be set before the key, because the setter reads
 * them, and the SignatureSettings getter later returns the loaded signature settings.
 */
using EFatura.Base;
using EFatura.Utility;
using EFaturaContracts;
using EFaturaContracts.Result;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
using NReco.PdfGenerator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceProcess;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using DataRow = System.Data.DataRow;
using DataSet = System.Data.DataSet;
using DataTable = System.Data.DataTable;

namespace Dorlevel.EFatura
{
    public partial class EFaturaFacade
    {
        private object fObj;
        /// <summary>
        /// _sealUsage starts as true and keeps that value unless signature settings are found,
        /// which overwrite it.
        /// </summary>
        private bool _downloadStarted, _sealUsage = true;
        private string _programDirectory, _connectionString;
        private int _entityId;
        private string _company;
        private TBLEIMZAREG _signatureSettings;
        private EFModel _efModel;

        private bool _fromWindows;
        private EFaturaServiceBase _serviceBase;
        private string _registryKey;
        private List<EnvelopeParams> envelopeParams;

        public object Obj
        {
            get
            {
                return fObj;
            }
            set
            {
                this.fObj = value;
            }
        }
        public PkcsInfo PkcsInfo { get; set; }

        public EFaturaFacade()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }
        public EFaturaFacade(bool test)
        {
            Test = test;
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        public bool Test { get; set; }
        public int BranchId { get; set; }
        public int ModuleId { get; set; }

        public string RegistryKey
        {
            get => _registryKey; set
            {
                if (string.IsNullOrEmpty(value))
                    throw new Exception("Registry Key Can not be Null");
                // Switching to a different key, compared without regard to case, discards
                // PkcsInfo. Assigning the same key again keeps it.
                if (!string.IsNullOrEmpty(_registryKey) && !_registryKey.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                    PkcsInfo = null;

                // The key is stored before the format and settings checks below, so a key that
                // makes the setter throw still stays stored.
                _registryKey = value;
                // Empty parts are dropped, so "A__5" gives ["A","5"]. With more than two parts,
                // every part but the last is joined back with underscores: "ACME_DATA_12" gives
                // company "ACME_DATA" and entity "12".
                var datas = _registryKey.Split("_".ToArray(), StringSplitOptions.RemoveEmptyEntries);
                if (datas.Length < 2)
                    throw new Exception(string.Format("Registry Key Must Be In Data_Isletme Format Current Format is {0}", RegistryKey));
                if (datas.Length > 2)
                {
                    var sb = new StringBuilder();
                    sb.Append(datas[0]);
                    for (int i = 1; i < datas.Length - 1; i++)
                    {
                        sb.Append("_").Append(datas[i]);
                    }
                    datas[0] = sb.ToString();
                    datas[1] = datas[datas.Length - 1];
                }
                // An entity part that is not a number leaves _entityId at 0 without throwing.
                int.TryParse(datas[1], out _entityId);
                _company = datas[0];

                var data = NRegistry.GetTemelsetInfo();
                _programDirectory = data.RegistryInfo.ProgramDirectory;
                _connectionString = data.RegistryInfo.ConnectionString;
                var builder = new DbConnectionStringBuilder() { ConnectionString = _connectionString };
                // The catalog is redirected to the company database only when the connection
                // string already names an "initial catalog". Otherwise the string is used
                // unchanged.
                if (builder.ContainsKey("initial catalog"))
                    builder["initial catalog"] = _company;
                // Any database type other than "MSSQL", compared without regard to case, selects
                // the Oracle provider.
                BaseRepository.Configure(builder.ConnectionString, _company,
                    data.RegistryInfo.DatabaseType.Equals("MSSQL", StringComparison.InvariantCultureIgnoreCase)
                    ? ProviderType.SystemDataSqlClient
                    : ProviderType.SystemDataOracleClient);

                // The current BranchId is passed here, so a branch set after the key has no effect
                // on these settings.
                _signatureSettings = EnvelopeHelper.Instance.GetSignatureSettings(_company, _entityId,
                    data.RegistryInfo, BranchId);
                TBLEIMZAREG
                    eArsivSettings = null;
                // Any failure in the e-archive lookup is treated the same as having no e-archive
                // settings.
                try
                {
                    eArsivSettings = EArsivHelper.Instance.GetEArchiveSettings(_company, _entityId);
                }
                catch
                {
                    eArsivSettings = null;
                }
                TBLEIMZAREG
                    mustahsilSettings = null;

                // Failures in the EMustahsilHelper lookup are swallowed in the same way.
                try
                {
                    mustahsilSettings = EMustahsilHelper.Instance.GetEMustSettings(_company, _entityId);
                }
                catch
                {
                    mustahsilSettings = null;
                }

                // The setter throws only when all three settings are missing and ModuleId is not
                // 999.
                if (_signatureSettings == null && eArsivSettings == null && ModuleId != 999 && mustahsilSettings == null)
                    throw new Exception(string.Format("{0} için sertifika ayarları bulunamadı. İlgili data için sertifika ayarlarını tanımlandıktan sonra işlemi tekrar deneyiniz.", RegistryKey));

                if (_signatureSettings != null)
                {
                    // Found signature settings override the Test value given to the constructor.
                    Test = _signatureSettings.TEST;
                    _fromWindows = true;
                    _sealUsage = _signatureSettings.SEAL_USAGE;
                    _signatureSettings.OzelDonemAyYil = EnvelopeHelper.Instance.CheckMuhaPrmOzelDonem(_entityId);
                    _signatureSettings.SirketYili = EnvelopeHelper.Instance.GetSirketyili(_company);
                }

                // Without signature settings, an empty period string and a year of 0 are passed.
                EnvelopeHelper.Configure(Test, _signatureSettings == null ? "" : _signatureSettings.OzelDonemAyYil, false, null, _signatureSettings == null ? 0 : _signatureSettings.SirketYili);
                // Envelope parameters are reset on every key assignment.
                envelopeParams = new List<EnvelopeParams>();
                GC.Collect();
            }
        }
        protected TBLEIMZAREG SignatureSettings
        {
            get
            {
                // When ModuleId is 999, this getter can return null instead of throwing.
                if (_signatureSettings == null && ModuleId != 999)
                    throw new Exception(string.Format("{0} için sertifika ayarları bulunamadı. İlgili data için sertifika ayarlarını tanımlandıktan sonra işlemi tekrar deneyiniz.", RegistryKey));
                return _signatureSettings;
            }
        }
    }
}
