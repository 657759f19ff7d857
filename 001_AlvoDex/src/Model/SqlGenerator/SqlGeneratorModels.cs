using System.Collections.Generic;

namespace AlvoDex.Model.SqlGenerator
{
    /// <summary>
    /// Asks the collection service for the SQL of a query type, filled from the parameters.
    /// </summary>
    public class SqlGenerateRequest
    {
        public string Type { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
    }

    public class SqlGeneratorResponse
    {
        public string ResultSql { get; set; }
    }
}
