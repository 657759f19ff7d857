using System;
using System.IO;
using System.Windows.Forms;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Utility;
using EFatura.Utility;

namespace EFaturaMigrater
{
    /// <summary>
    /// Bir şubenin XML'i hâlâ metin (XMLVERI) olarak tutulan zarflarını sıkıştırılmış XMLBYTES alanına taşır.
    /// </summary>
    public class MigrationForm : Form
    {
        private readonly int _branchCode;
        private readonly DateTimePicker _startDate = new DateTimePicker { Left = 12, Top = 12, Width = 200, Value = DateTime.Today.AddMonths(-1) };
        private readonly DateTimePicker _endDate = new DateTimePicker { Left = 12, Top = 42, Width = 200 };
        private readonly Button _migrateButton = new Button { Left = 12, Top = 72, Width = 200, Text = "Aktar" };
        private readonly Label _resultLabel = new Label { Left = 12, Top = 102, Width = 300 };

        public MigrationForm(int branchCode)
        {
            _branchCode = branchCode;
            Text = "E-Fatura Zarf Aktarımı";
            Width = 340;
            Height = 170;
            Controls.AddRange(new Control[] { _startDate, _endDate, _migrateButton, _resultLabel });
            _migrateButton.Click += (sender, args) =>
            {
                var count = Migrate(_startDate.Value.Date, _endDate.Value.Date.AddDays(1).AddTicks(-1));
                _resultLabel.Text = string.Format("{0} zarf aktarıldı.", count);
            };
        }

        public int Migrate(DateTime startDate, DateTime endDate)
        {
            var repository = new EFatZarfRepository();
            var count = 0;
            foreach (var item in repository.GetToBeMigratedEnvelopes(startDate, endDate, _branchCode))
            {
                var xml = EnvelopeHelper.Instance.GetEnvelope(item.INCKEYNO).ConvertXmlBytesToXmlVeri();
                if (string.IsNullOrEmpty(xml))
                    continue;

                var zipPath = ZipOperations.GetTempZipFileName();
                ZipOperations.ZipContent(xml, zipPath);
                repository.MigrateXmlVeri(item.ZARFID, File.ReadAllBytes(zipPath));
                File.Delete(zipPath);
                count++;
            }
            return count;
        }
    }
}
