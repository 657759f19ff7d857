/*
 * Contract for getting generated SQL from a request and for running the SQL described by a JSON
 * body.
 */
using AlvoDex.Model.SqlGenerator;

namespace AlvoDex.Business.Abstract
{
    public interface ISqlGeneratorService
    {
        SqlGeneratorResponse GenerateSqlFromParam(SqlGenerateRequest request);
        string RunSqlFromParameter(string requestBody);
    }
}
