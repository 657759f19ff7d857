/*
 * Pairs an SQL text with the session JSON it runs under, and receives the result back as two
 * strings, columns and records.
 */
namespace TalroVia.Models
{
    public class ExecuteSqlRequest
    {
        public string Sql { get; set; }
        public string NetSessionInfoJson { get; set; }
        public ExecuteSqlRequest(string pSql, string pNetSessionInfoJson)
        {
            Sql = pSql;
            NetSessionInfoJson = pNetSessionInfoJson;
        }
    }

    public class ExecuteSqlResponse
    {
        public string Columns { get; set; }
        public string Records { get; set; }
    }
}
