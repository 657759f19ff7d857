using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Dorlevel.EFatura;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using EFatura.Enums;
using EFaturaContracts;
using Microsoft.Win32;
using Xunit;
using EnvelopeType = Dorlevel.EFatura.Enums.EnvelopeType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Integrators.Tests
{
    /// <summary>
    /// What the ERP client has before it calls the facade: the installation keys (Mono's registry) pointing at
    /// the SQL Server stand-in's DORLEVEL, and the company's integrator settings (TBLEIMZAREG) for this computer,
    /// as the e-invoice settings program saves them. The integrators answer from stubs/EInvoiceServices
    /// (./test.sh starts it), whose addresses the test's config (App.config) gives.
    /// </summary>
    public abstract class IntegratorFixture
    {
        protected const string Company = "DORLEVELTEST", Vkn = "9000000001", Alias = "urn:mail:defaultpk@dorleveltest.example";
        protected const string PartnerVkn = "1111111111", PartnerAlias = "urn:mail:defaultpk@anadolugida.example";
        protected const string User = "dorleveltest", Password = "Entegrator.2024", PartnerUser = "anadolugida", PartnerPassword = "Anadolu.2024";
        protected const string ConnectionString = "Data Source=127.0.0.1;Initial Catalog=DORLEVELTEST;User Id=sa;Password=Dorlevel.2024";
        protected static readonly string Work;

        static IntegratorFixture()
        {
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Dorlevel.sln")))
                root = root.Parent;
            Work = Path.Combine(root.FullName, "out", "integrators-tests");
            Directory.CreateDirectory(Work);
            var erp = Registry.LocalMachine.CreateSubKey(@"Software\Dorlevel\9.0");
            erp.SetValue("KokDizin", Work);
            if (erp.GetValue("Sso") == null) erp.SetValue("Sso", "127.0.0.1:8733/SsoService");
            var ticari = erp.CreateSubKey("Ticari");
            ticari.SetValue("VeriTabaniTipi", "MSSQL");
            ticari.SetValue("VeriTabaniSunucusu", "127.0.0.1");
            ticari.SetValue("VeriTabaniAdi", "DORLEVEL");
            ticari.SetValue("VeriTabaniKullanicisi", "sa");
            ticari.SetValue("VeriTabaniSifresi", "Dorlevel.2024");
            ticari.SetValue("ProgramDizini", Work);
            BaseRepository.Configure(ConnectionString, Company, ProviderType.SystemDataSqlClient);
            // The e-Arşiv and e-Müstahsil settings, which stand under these names in place of a computer's.
            Settings(false, computer: "EARSIVSETTINGS");
            Settings(false, computer: "EMUSTSETTINGS");
        }

        /// <summary>The company's integrator settings for this computer (or the e-Arşiv/e-Müstahsil settings' computer name).</summary>
        protected static void Settings(bool sealUsage, string password = Password, string computer = null, string user = User)
        {
            var repository = new EImzaRepository();
            computer = computer ?? Environment.MachineName;
            repository.Get(computer, Company, 1, -1);
            repository.Delete(computer, Company, 1);
            repository.Save(new TBLEIMZAREG
            {
                COMPUTERNAME = computer, SIRKET = Company, ISLETME_KODU = 1, TEST = true, SEAL_USAGE = sealUsage,
                INTEGRATOR_USER = user, INTEGRATOR_PASSWORD = NCipherUtility.Encrypt<AesManaged>(password), INTEGRATOR_VERSION = "1.0", INTEGRATOR_BRANCH = 1
            });
        }

        /// <summary>The facade as the ERP client sets it up for the company's module.</summary>
        protected static EFaturaFacade Facade(int moduleId, bool sealUsage, string password = Password, string user = User)
        {
            Settings(sealUsage, password, null, user);
            return new EFaturaFacade { ModuleId = moduleId, BranchId = 1, RegistryKey = Company + "_1" };
        }

        protected static PartyType Party(string vkn, string name)
        {
            var party = new PartyType { PartyName = new PartyNameType { Name = new NameType1 { Value = name } } };
            party.AddPartyIdentification(new PartyIdentificationType(vkn, "VKN"));
            return party;
        }

        protected static InvoiceType Invoice(string supplier, string customer)
        {
            return new InvoiceType
            {
                ProfileID = new ProfileIDType("TICARIFATURA"),
                ID = new IDType { Value = "DOR" + DateTime.Now.Year + DateTime.Now.Ticks % 1000000000L },
                CopyIndicator = new CopyIndicatorType { Value = false },
                InvoiceTypeCode = new InvoiceTypeCodeType { Value = "SATIS" },
                DocumentCurrencyCode = new DocumentCurrencyCodeType { Value = "TRY" },
                LineCountNumeric = new LineCountNumericType { Value = 1 },
                AccountingSupplierParty = new SupplierPartyType { Party = Party(supplier, "Gönderen") },
                AccountingCustomerParty = new CustomerPartyType { Party = Party(customer, "Alıcı") },
                LegalMonetaryTotal = new MonetaryTotalType { PayableAmount = new PayableAmountType { currencyID = "TRY", Value = 118 } },
                InvoiceLine = new[]
                {
                    new InvoiceLineType
                    {
                        ID = new IDType { Value = "1" },
                        InvoicedQuantity = new InvoicedQuantityType { unitCode = "C62", Value = 1 },
                        LineExtensionAmount = new LineExtensionAmountType { currencyID = "TRY", Value = 100 },
                        Item = new ItemType { Name = new NameType1 { Value = "Kalem" } }
                    }
                }
            };
        }

        /// <summary>An envelope of the document, zipped as the ERP client zips it before it sends it; its path.</summary>
        protected static string EnvelopeZip(BaseElement document, string senderAlias, string senderVkn, string receiverAlias, string receiverVkn, EnvelopeType type = EnvelopeType.etSenderEnvelope)
        {
            var envelope = new StandardBusinessDocument
            {
                StandardBusinessDocumentHeader = new StandardBusinessDocumentHeader
                {
                    DocumentIdentification = { Type = type, InstanceIdentifier = Guid.NewGuid().ToString().ToUpperInvariant(), TypeVersion = "1.2" }
                }
            };
            var sender = new Partner(senderAlias);
            sender.AddContactInformation(new ContactInformation(senderVkn, ContactTypeIdentifierType.itIdentifier));
            envelope.StandardBusinessDocumentHeader.AddSender(sender);
            var receiver = new Partner(receiverAlias);
            receiver.AddContactInformation(new ContactInformation(receiverVkn, ContactTypeIdentifierType.itIdentifier));
            envelope.StandardBusinessDocumentHeader.AddReceiver(receiver);
            envelope.Package.AddElement(Serialization.SerializeObject(document), document.GetElementType());
            return Zip(new EFaturaFacade { Obj = envelope }.SerializeObject(), envelope.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier);
        }

        public static object Scalar(string sql, params object[] values)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                connection.Open();
                var command = new System.Data.SqlClient.SqlCommand(sql, connection);
                for (var i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                return command.ExecuteScalar();
            }
        }

        /// <summary>A document's XML zipped under the name; the zip's path.</summary>
        protected static string Zip(string xml, string name)
        {
            var xmlPath = Path.Combine(Work, name + ".xml");
            File.WriteAllText(xmlPath, xml, new UTF8Encoding(false));
            var zipPath = Path.ChangeExtension(xmlPath, ".zip");
            File.Delete(zipPath);
            new EFaturaFacade().ZipFile(xmlPath, zipPath);
            return zipPath;
        }
    }
}
