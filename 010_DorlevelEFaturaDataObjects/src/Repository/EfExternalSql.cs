/*
 * Describes an extra SQL statement and its parameters. Each EfSqlParameter pairs a command
 * parameter name with the name of the entity property expected to supply its value.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    [ComVisible(true)]
    public class EfExternalSql
    {
        public string SqlText { get; set; }

        [ComVisible(false)]
        public List<EfSqlParameter> ParameterList
        {
            get { return _parameterList; }
            set { _parameterList = value; }
        }
        private List<EfSqlParameter> _parameterList;

        public void AddParameter(EfSqlParameter parameter)
        {
            // Creates the list on first use, so ParameterList stays null until a parameter is
            // added or the list is assigned.
            if (_parameterList == null)
            {
                _parameterList = new List<EfSqlParameter>();
            }
            _parameterList.Add(parameter);
        }
    }

    [ComVisible(true)]
    public class EfSqlParameter
    {
        public string ParameterName { get; set; }
        public string ParameterPropertyName { get; set; }
    }
}
