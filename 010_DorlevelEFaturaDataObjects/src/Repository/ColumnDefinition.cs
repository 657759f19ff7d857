/*
 * Holds one column's name, data type and maximum character length, as read by GetTableDefinition.
 */
namespace Dorlevel.EFatura.DataObjects.Repository
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ColumnDefinition
    {
        public string ColumnName { get; set; }
        public string DataType { get; set; }
        public int Length { get; set; }
    }
}
