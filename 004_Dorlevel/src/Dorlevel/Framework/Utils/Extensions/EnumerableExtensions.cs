/*
 * Turns collections into DataTables and adds small dictionary helpers. ToDataTable builds its
 * columns from the public properties of the static element type T. ToDataTable2 takes an untyped
 * list of dictionaries: the first item's keys become the columns, and each column's type comes
 * from the first non-null value for that key. Both return a table named "datatable" with no
 * columns when the input is null. Only ToDataTable2 accepts its rows before returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
namespace Dorlevel.Framework.Utils.Extensions
{
    /// <summary>
    /// Contains extension methods for Generic External IEnumerable class.
    /// </summary>
    [ComVisible(false)]
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when NotAssigned holds for the sequence or Count() finds no elements; a lazy
        /// sequence is enumerated in full to count it.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> valueList)
        {
            return (valueList.NotAssigned() || valueList.Count() == 0);
        }
        public static bool IsEmpty<T, V>(this Dictionary<T, V> dict)
        {
            return (dict.NotAssigned() || dict.Keys.Count == 0);
        }
        /// <summary>
        /// Overwrites through the indexer when the key is already present,
        /// otherwise calls Add. Returns the same instance for chaining.
        /// </summary>
        public static Dictionary<T, V> AddOrUpdate<T, V>(this Dictionary<T, V> dict, T key, V value)
        {
            if (dict.ContainsKey(key))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }
            return dict;
        }
        /// <summary>
        /// Builds a new dictionary by inserting the pairs in ascending value order under V's
        /// default comparer, leaving the input unchanged.
        /// </summary>
        public static Dictionary<T, V> OrderByValue<T, V>(this Dictionary<T, V> dict)
        {
            return dict.OrderBy(kvp => kvp.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
        }
        public static DataTable ToDataTable<T>(this IEnumerable<T> varlist)
        {
            DataTable dtReturn = new DataTable("datatable");
            if (varlist == null) { return dtReturn; }

            // column names 
            PropertyInfo[] oProps = typeof(T).GetProperties();

            foreach (var pi in oProps)
            {
                Type colType = pi.PropertyType;

                // Nullable<X> is unwrapped to X because DataColumn does not accept nullable types,
                // and null values are stored as DBNull below. Example: an int? Age property yields
                // an Int32 column named Age.
                if ((colType.IsGenericType) && (colType.GetGenericTypeDefinition() == typeof(Nullable<>)))
                {
                    colType = colType.GetGenericArguments()[0];
                }

                dtReturn.Columns.Add(new DataColumn(pi.Name, colType));
            }

            dtReturn.AcceptChanges();

            // No AcceptChanges follows this loop, so the rows come back in the Added state.
            foreach (T rec in varlist)
            {
                DataRow dr = dtReturn.NewRow();

                foreach (var pi in oProps)
                {
                    dr[pi.Name] = pi.GetValue(rec, null) ?? DBNull.Value;
                }

                dtReturn.Rows.Add(dr);
            }
            return dtReturn;
        }
        public static DataTable ToDataTable2(this IList varlist)
        {
            DataTable dtReturn = new DataTable("datatable");
           
            if (varlist == null) { return dtReturn; }
           
            if (varlist.Count == 0) { return dtReturn; }

            // Every element must be an IDictionary or the cast throws. Column names come only from
            // the first item's keys, so keys that appear only in later items are dropped.
            List<string> columnNames = ((IDictionary)varlist[0]).Cast<DictionaryEntry>().Select(item => item.Key.ToString()).ToList();
            foreach (var columnName in columnNames)
            {
                // The column type is the runtime type of the first non-null value for that key
                // across all items, or string when no item holds a value.
                object value = varlist.Cast<IDictionary>().Where(list => list[columnName] != null).Select(list => list[columnName]).FirstOrDefault();
                dtReturn.Columns.Add(columnName, value.Assigned() ? value.GetType() : typeof(string));
            }
            dtReturn.AcceptChanges();

            foreach (object rec in varlist)
            {
                IDictionary dict = (IDictionary)rec;
                DataRow dr = dtReturn.NewRow();
               
                foreach (var cName in columnNames)
                {
                    // An unassigned value is replaced in the source dictionary itself, so the
                    // caller's items change: decimal columns get 0 and other columns get DBNull.
                    // Example: items {A=null} and {A=2.5m} give a Decimal column A, and the first
                    // row holds 0.
                    if (dict[cName].NotAssigned())
                    {
                        //Sayısal kolonlar
                        if(dtReturn.Columns[cName].DataType.IsAssignableFrom(typeof(decimal)))
                        {
                            dict[cName] = 0;
                        }
                        else
                        {
                            dict[cName] = DBNull.Value;
                        }
                    }
                    dr[cName] = dict[cName];
                }
                dtReturn.Rows.Add(dr);
            }
            // Marks all rows Unchanged before the table is returned.
            dtReturn.AcceptChanges();
            return dtReturn;
        }
    }

}
