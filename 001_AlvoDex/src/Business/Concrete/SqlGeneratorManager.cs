/*
 * Turns a request into SQL through a remote API, then runs that SQL locally. GenerateSqlFromParam
 * posts the request and deserializes the reply. RunSqlFromParameter parses a JSON body into the
 * same request type and passes it to GenerateSqlFromParam. It then executes the returned ResultSql
 * through SqlOperationManager and returns the rows as JSON.
 */
using System.Collections.Generic;
using AlvoDex.Business.Abstract;
using AlvoDex.Model.SqlGenerator;
using Newtonsoft.Json;

namespace AlvoDex.Business.Concrete
{
    public class SqlGeneratorManager : ISqlGeneratorService
    {
        private readonly IApiOperationService _apiOperationService;
        private ISqlOperationService sqlOperationService;
        public SqlGeneratorManager()
        {
            this._apiOperationService = new ApiOperationManager();
            this.sqlOperationService = new SqlOperationManager();
        }

        public SqlGeneratorResponse GenerateSqlFromParam(SqlGenerateRequest request)
        {
            var response = _apiOperationService.ApiPost(request, "/sqlgenerator/generate-sql-from-type");
            // An empty reply yields null rather than a deserialized object; RunSqlFromParameter
            // relies on this through its null-conditional check below.
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<SqlGeneratorResponse>(response);
        }

        public string RunSqlFromParameter(string requestBody)
        {
            
            var body = JsonConvert.DeserializeObject<SqlGenerateRequest>(requestBody);
            var response = this.GenerateSqlFromParam(body);
            var resultSql = response?.ResultSql;
            if (string.IsNullOrEmpty(resultSql))
            {
                // When there is no SQL to run, the caller gets an empty string, not an empty JSON
                // array.
                return "";
            }
            // The generated SQL is run with no parameters bound.
            Dictionary<string, object> Params = new Dictionary<string, object>();
            var data = sqlOperationService.ExecuteQuery(resultSql, Params);
            return JsonConvert.SerializeObject(data);
        }
    }
}
