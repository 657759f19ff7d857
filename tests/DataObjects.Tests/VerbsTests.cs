using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Dorlevel.EFatura.DataObjects.Entity;
using Xunit;
using static DataObjects.Tests.EFaturaDbConsoleTests;

namespace DataObjects.Tests
{
    /// <summary>
    /// The verbs against the SQL Server stand-in that ./test.sh starts (stubs/SqlServer/start.sh),
    /// holding the rows of 010_DorlevelEFaturaDataObjects/sql.
    /// </summary>
    public class VerbsTests
    {
        private const string Central = "Data Source=127.0.0.1;Initial Catalog=DORLEVEL;User Id=sa;Password=Dorlevel.2024";

        [Fact]
        public void TestConnection_IsTrueForTheRightLoginAndFalseForAWrongPassword()
        {
            Assert.Equal(true, Decode(Run("testConnection", Central)));
            Assert.Equal(false, Decode(Run("testConnection", Central.Replace("Dorlevel.2024", "wrong"))));
        }

        [Fact]
        public void GetSirketler30_ListsTheCompaniesNewestYearFirst()
        {
            var companies = (List<SIRKETLER30>)Decode(Run("getSirketler30", Central));
            Assert.Equal(new[] { "DORLEVELTEST", "DORLEVEL2023" }, companies.Select(c => c.SIRKET).Take(2));
            Assert.Equal((short)2024, companies[0].SIRKETYILI);
        }

        [Fact]
        public void GetTblIsletmeler_ListsTheCompanysActiveBranchesAndNothingForAnUnsafeName()
        {
            var branches = (List<TBLISLETMELER>)Decode(Run("getTblIsletmeler", Central, "DORLEVELTEST"));
            Assert.Equal(new short[] { 0, 1 }, branches.Select(b => b.ISLETME_KODU));
            Assert.Equal("İzmir Şube", branches[1].ADI);
            Assert.Empty((List<TBLISLETMELER>)Decode(Run("getTblIsletmeler", Central, "DORLEVELTEST;DROP")));
        }

        [Fact]
        public void SaveEImzaReg_ThenGetSignatureSettingsByComputer_ReturnsWhatWasSavedAndASecondSaveReplacesIt()
        {
            var reg = new TBLEIMZAREG
            {
                COMPUTERNAME = "KASA02", SIRKET = "DORLEVELTEST", ISLETME_KODU = 1, TEST = true, SEAL_USAGE = true,
                SEAL_LIBRARY = "/usr/lib/softhsm/libsofthsm2.so", SLOTID = 7, CERTIFICATE_HANDLE = 11, INTEGRATOR_USER = "kasa", F_YEDEK1 = 12.5m
            };
            Assert.Equal(true, Decode(Run("saveEImzaReg", Central, Encode(reg))));
            reg.SLOTID = 8;
            Assert.Equal(true, Decode(Run("saveEImzaReg", Central, Encode(reg))));

            var saved = ((List<TBLEIMZAREG>)Decode(Run("getSignatureSettingsByComputer", Central, "KASA02"))).Single();
            Assert.Equal(8, saved.SLOTID);
            Assert.Equal(11, saved.CERTIFICATE_HANDLE);
            Assert.True(saved.SEAL_USAGE);
            Assert.Equal("kasa", saved.INTEGRATOR_USER);
            Assert.Equal((short)1, saved.ISLETME_KODU);
            Assert.Equal(12.5m, saved.F_YEDEK1);
        }

        private static string Encode(object value)
        {
            var ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, value);
            return System.Convert.ToBase64String(ms.ToArray());
        }
    }
}
