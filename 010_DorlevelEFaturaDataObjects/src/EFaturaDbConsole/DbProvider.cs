/*
 * Static helpers that take a connection string and return either query results or a success flag.
 * Each method reads the connection string to choose the provider. A string with an Initial Catalog
 * key is treated as SQL Server, and any other string as Oracle. The provider settings go to
 * Configure before the repository is created and used, so configuration comes first in every
 * method. The save and test methods turn an exception from their repository call into false
 * instead of letting it escape.
 */
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
using System.Collections.Generic;
using System.Data.Common;

namespace EFaturaDbConsole
{
    public class DbProvider
    {
        public static List<SIRKETLER30> GetSirketler30(string connectionString)
        {
            // DbConnectionStringBuilder parses the string into keys and matches key names
            // case-insensitively, so "Initial Catalog=EFATURA" and "initial catalog=EFATURA" both
            // select the SQL Server client. An Oracle-style "Data Source=ORCL;User Id=u" has no
            // such key and selects the Oracle client.
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder() { ConnectionString = connectionString };
            BaseRepository.Configure(connectionString, "", connectionStringBuilder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);
            CompanyRepository compRepo = new CompanyRepository();
            return compRepo.GetSirketler30();
        }

        public static List<TBLISLETMELER> GetTblIsletmeler(string connectionString, string catalog)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder() { ConnectionString = connectionString };
            BaseRepository.Configure(connectionString, "", connectionStringBuilder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);
            CompanyRepository companyRepository = new CompanyRepository();
            return companyRepository.GetIsletmeler(catalog);
        }

        public static bool TestConnection(string connectionString)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder() { ConnectionString = connectionString };
            TestRepository testRepository;
            testRepository = new TestRepository();
            // Unlike the other methods, this one applies the configuration to the TestRepository
            // instance rather than through the static BaseRepository call.
            testRepository.Configure(connectionString, "", connectionStringBuilder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient );
            // Any exception from the test call, whatever its cause, yields false, so the caller
            // cannot tell a malformed setting from an unreachable server.
            try
            {
                testRepository.TestConnection();
                return true;

            }
            catch
            {
                return false;
            }
        }

        public static List<TBLEIMZAREG> GetSignatureSettingsByComputer(string connectionString, string computerName)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder() { ConnectionString = connectionString };
            BaseRepository.Configure(connectionString, "", connectionStringBuilder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);
            EImzaRepository eImzaRepository = new EImzaRepository();
            return eImzaRepository.GetAllByComputer(computerName);
        }

        public static bool SaveEImzaReg(string connectionString, TBLEIMZAREG eImzaReg)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder() { ConnectionString = connectionString };
            BaseRepository.Configure(connectionString, "", connectionStringBuilder.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);
            EImzaRepository eImzaRepository = new EImzaRepository();
            try
            {
                eImzaRepository.Save(eImzaReg);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
