using System;
using System.IO;
using Dorlevel.EFatura;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using EFatura.Utility;
using Xunit;

namespace Integrators.Tests
{
    /// <summary>
    /// The facade's e-Arşiv jobs (EArsivHelper's service: e-Logo, with the EARSIVSETTINGS settings) on rows of
    /// TBLEARSIV as the ERP client saves them; type 0 is the integrator's e-Arşiv, type 1 GİB's portal.
    /// </summary>
    public class EArsivTests : IntegratorFixture
    {
        static readonly EFaturaFacade Facade = Facade(89, sealUsage: true);

        static int SavedInvoice(int earsivTip)
        {
            var invoice = Invoice(Vkn, PartnerVkn);
            invoice.ProfileID.Value = "EARSIVFATURA";
            invoice.AdditionalDocumentReference = new[] { new DocumentReferenceType { ID = new IDType { Value = "faturaIptal" }, IssueDate = new IssueDateType { Value = DateTime.Today }, DocumentType = new DocumentTypeType { Value = "0" } } };
            var xml = new EFaturaFacade { Obj = invoice }.SerializeObject();
            return new EArsivRepository().Save(new TBLEARSIV
            {
                UUID = invoice.UUID.Value, FATIRS_NO = invoice.ID.Value, FTIRSIP = "1", SUBE_KODU = 1, TIP = 0, DURUM = 0, EARSIVTIP = earsivTip,
                CARI_KODU = "C001", TARIH = DateTime.Now, XMLVERI = xml, XMLBYTES = File.ReadAllBytes(Zip(xml, invoice.UUID.Value))
            });
        }

        static object Column(string column, int inckeyno) => Scalar($"SELECT {column} FROM TBLEARSIV WHERE INCKEYNO=@p0", inckeyno);

        [Fact]
        public void SendToEArchive_KeepsTheIntegratorsIdAndTheStatusIsApprovedWithTheSignedDocumentThenItIsCancelled()
        {
            var id = SavedInvoice(0);

            Facade.SendToEArchive(id);
            Assert.NotEqual(DBNull.Value, Column("EARSIVID", id));

            Facade.GetEArchiveDocumentStatus(id);
            Assert.Equal(40, Convert.ToInt32(Column("RESPONSECODE", id)));
            Assert.Equal("ONAYLANDI", Column("RESPONSEDESC", id));

            // Sent again with its faturaIptal reference set to 1, it cancels the invoice.
            Facade.CancelEArchiveInvoice(id, "test");
            var cancel = Convert.ToInt32(Scalar("SELECT MAX(INCKEYNO) FROM TBLEARSIV WHERE TIP=1 AND EARSIVTIP=0"));
            Assert.Equal((60, "IPTAL EDILDI"), (Convert.ToInt32(Column("RESPONSECODE", cancel)), (string)Column("RESPONSEDESC", cancel)));
            Facade.GetEArchiveDocumentStatus(id);
            Assert.Equal(60, Convert.ToInt32(Column("RESPONSECODE", id)));
        }

        [Fact]
        public void GibPortalInvoice_IsNumberedByGibThenCancelledAndTheCancelRetracted()
        {
            var id = SavedInvoice(1);
            Facade.SendToEArchive(id, "123456");
            Facade.GetEArchiveDocumentStatus(id);
            Assert.StartsWith("GIB", (string)Column("GIB_FATIRS_NO", id));

            Facade.CancelEArchiveInvoice(id, "test");
            var cancel = Convert.ToInt32(Scalar("SELECT MAX(INCKEYNO) FROM TBLEARSIV WHERE TIP=1"));
            Assert.Equal((60, "IPTAL EDILDI"), (Convert.ToInt32(Column("RESPONSECODE", cancel)), (string)Column("RESPONSEDESC", cancel)));

            Facade.RetractCanceledEArchive(cancel);
            Assert.Null(Column("INCKEYNO", cancel));
            Facade.GetEArchiveDocumentStatus(id);
            Assert.Equal(40, Convert.ToInt32(Column("RESPONSECODE", id)));
        }

        [Fact]
        public void CancelOfAGibPortalInvoice_WhenTheSessionHasEnded_LogsInAgainAndAnswersTheRetrysResult()
        {
            var id = SavedInvoice(1);
            Facade.SendToEArchive(id, "123456");
            var uuid = (string)Column("UUID", id);
            // The e-Arşiv service as EArsivHelper makes it, whose session the integrator no longer knows.
            var type = typeof(EArsivHelper).Assembly.GetType("EFatura.Utility.LogoService");
            var service = Activator.CreateInstance(type, true, 0);
            type.GetProperty("SignatureSettings").SetValue(service, EArsivHelper.Instance.GetEArchiveSettings(Company, 1));
            type.GetMethod("Logout").Invoke(service, null);

            Assert.Equal(0L, type.GetMethod("CancelGIBEArchiveDocument").Invoke(service, new object[] { uuid, "test" }));

            type.GetMethod("Logout").Invoke(service, null);
            var status = new object[] { uuid, null, null };
            type.GetMethod("GetCancelGIBEArchiveStatus").Invoke(service, status);
            Assert.Equal((60, "IPTAL EDILDI"), ((int)status[1], (string)status[2]));
        }

        [Fact]
        public void DoObjectionToEArchive_SavesTheObjectionWithItsState()
        {
            var id = SavedInvoice(1);
            Facade.SendToEArchive(id, "123456");
            Facade.GetEArchiveDocumentStatus(id);

            Facade.DoObjectionToEArchive(id, "KEP", "Hatalı tutar", "test");

            var objection = Convert.ToInt32(Scalar("SELECT MAX(INCKEYNO) FROM TBLEARSIV WHERE TIP=2"));
            Assert.Equal(Column("UUID", id), Column("UUID", objection));
            Assert.Equal("ITIRAZ EDILDI", Column("RESPONSEDESC", objection));
        }

        [Fact]
        public void Get2FACode_LogsWhatTheIntegratorAnswered()
        {
            Facade.Get2FACode();

            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TBLEFATURALOG WHERE INFOLOG LIKE @p0", "E-Arşiv SMS gönderimi sonucu: 1 - Doğrulama kodu%")));
        }
    }
}
