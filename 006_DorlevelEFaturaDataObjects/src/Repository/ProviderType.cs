/*
 * Three provider choices, valued 0 to 2, with SystemDataSqlClient as the default.
 */
namespace Dorlevel.EFatura.DataObjects.Repository
{
    public enum ProviderType
    {
        SystemDataSqlClient,
        
        SystemDataOracleClient,
        
        OracleDataAccessClient,
    }
}
