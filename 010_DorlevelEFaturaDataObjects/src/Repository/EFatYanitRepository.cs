using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects.Repository
{
    /// <summary>
    /// Reads the application responses (TBLEFATYANIT) of an envelope
    /// </summary>
    [ComVisible(false)]
    public class EFatYanitRepository : BaseRepository
    {
        /// <summary>
        /// The responses whose REFZARFID is the given envelope or document id, newest first
        /// </summary>
        public List<TBLEFATYANIT> GetByRefZarfId(string refZarfId)
        {
            return Read(SqlStrings.GetEFatYanitByRefZarfId, "REFZARFID", DbType.String, refZarfId);
        }

        /// <summary>
        /// The response recorded for the envelope whose INCKEYNO is in YEDEK3, or null
        /// </summary>
        public TBLEFATYANIT GetByYedek3(int zarfInckeyno)
        {
            var result = Read(SqlStrings.GetEFatYanitByYedek3, "YEDEK3", DbType.Int32, zarfInckeyno);
            return result.Count == 0 ? null : result[0];
        }

        private static List<TBLEFATYANIT> Read(string sql, string parameterName, DbType type, object value)
        {
            var result = new List<TBLEFATYANIT>();
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                var parameter = command.CreateParameter();
                parameter.ParameterName = parameterName;
                parameter.DbType = type;
                parameter.Value = value;
                command.Parameters.Add(parameter);
                FixCommand(command);

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var yanit = new TBLEFATYANIT();
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            var property = typeof(TBLEFATYANIT).GetProperty(reader.GetName(i).ToUpperInvariant());
                            if (property == null || !property.CanWrite || reader.IsDBNull(i))
                                continue;
                            var target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                            property.SetValue(yanit, target == typeof(byte[]) ? reader.GetValue(i) : Convert.ChangeType(reader.GetValue(i), target));
                        }
                        result.Add(yanit);
                    }
                }
            }
            return result;
        }
    }
}
