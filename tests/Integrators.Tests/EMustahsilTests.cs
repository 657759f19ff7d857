using System;
using System.IO;
using Dorlevel.EFatura;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Xunit;

namespace Integrators.Tests
{
    /// <summary>The facade's e-Müstahsil jobs (EMustahsilHelper's service: e-Logo, with the EMUSTSETTINGS settings) on rows of TBLEMUSTAHSIL.</summary>
    public class EMustahsilTests : IntegratorFixture
    {
        static readonly EFaturaFacade Facade = Facade(89, sealUsage: true);

        static int SentReceipt()
        {
            var receipt = Invoice(Vkn, PartnerVkn);
            receipt.ProfileID.Value = "EARSIVBELGE";
            var xml = new EFaturaFacade { Obj = receipt }.SerializeObject();
            var id = new EMustahsilRepository().Save(new TBLEMUSTAHSIL
            {
                UUID = receipt.UUID.Value, FATIRS_NO = receipt.ID.Value, FTIRSIP = "1", SUBE_KODU = 1, TIP = 0, DURUM = 0,
                CARI_KODU = "M001", TARIH = DateTime.Now, XMLVERI = xml, XMLBYTES = File.ReadAllBytes(Zip(xml, receipt.UUID.Value))
            });
            Facade.SendToEMustahsil(id);
            return id;
        }

        static object Column(string column, int inckeyno) => Scalar($"SELECT {column} FROM TBLEMUSTAHSIL WHERE INCKEYNO=@p0", inckeyno);

        [Fact]
        public void SendToEMustahsil_ThenItsStatusIsApproved()
        {
            var id = SentReceipt();
            Assert.Equal(2, Convert.ToInt32(Column("EARSIVID", id)));

            Facade.GetEMustahsilDocumentStatus(id);
            Assert.Equal((40, "ONAYLANDI"), (Convert.ToInt32(Column("RESPONSECODE", id)), (string)Column("RESPONSEDESC", id)));
        }

        [Fact]
        public void CancelEMustahsilInvoice_CancelsTheReceiptAndRetractCanceledEMustUndoesIt()
        {
            var id = SentReceipt();

            Facade.CancelEMustahsilInvoice(id, "test");
            var cancel = Convert.ToInt32(Scalar("SELECT MAX(INCKEYNO) FROM TBLEMUSTAHSIL WHERE TIP=1"));
            Assert.Equal((60, "IPTAL EDILDI"), (Convert.ToInt32(Column("RESPONSECODE", cancel)), (string)Column("RESPONSEDESC", cancel)));

            Facade.RetractCanceledEMust(cancel);
            Assert.Null(Column("INCKEYNO", cancel));
            Facade.GetEMustahsilDocumentStatus(id);
            Assert.Equal(40, Convert.ToInt32(Column("RESPONSECODE", id)));
        }
    }
}
