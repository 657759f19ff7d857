/*
 * Contract for running a text query into a DataTable or a stored procedure into a DataSet, each
 * with named parameter values.
 */
using System.Collections.Generic;
using System.Data;

namespace AlvoDex.Business.Abstract
{
    public interface ISqlOperationService
    {
        DataTable ExecuteQuery(string QueryString, Dictionary<string, object> Params);
        DataSet ExecuteProcedure(string ProcedureName, Dictionary<string, object> Params);
    }
}
