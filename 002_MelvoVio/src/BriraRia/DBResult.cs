using System.Data;

namespace BriraRia
{
    /// <summary>
    /// Outcome of one NetDB call: success flag, rows, the first cell or the table, and the error text.
    /// </summary>
    public class DBResult
    {
        public bool IsSuccess { get; set; }
        public int RowsAffected { get; set; }
        public string ScalarValue { get; set; }
        public DataTable TableValue { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
    }

    /// <summary>
    /// A command parameter by bare name; NetDB adds the provider's prefix.
    /// </summary>
    public class NetDBParam
    {
        public DbType ParamType { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
