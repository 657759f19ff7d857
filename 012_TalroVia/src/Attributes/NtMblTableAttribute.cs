using System.ComponentModel.DataAnnotations.Schema;

namespace TalroVia.Attributes
{
    /// <summary>
    /// Applies to classes only. It records the table name (handed to TableAttribute), the column
    /// that identifies a row, and the columns used for search.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NtMblTableAttribute : TableAttribute
    {
        protected string uniqueColumn;
        protected string[] searchColumns;

        /// <summary>
        /// Search columns are optional, given as a list or one by one; SearchColumns is empty when
        /// none are given.
        /// </summary>
        public NtMblTableAttribute(string _TableName, string _UniqueColumn, params string[] _SearchColumns) : base(_TableName)
        {
            this.uniqueColumn = _UniqueColumn;
            this.searchColumns = _SearchColumns;
        }

        public string UniqueColumn
        {
            get
            {
                return this.uniqueColumn;
            }
        }
        public string[] SearchColumns
        {
            get
            {
                return this.searchColumns;
            }
        }
    }
}
