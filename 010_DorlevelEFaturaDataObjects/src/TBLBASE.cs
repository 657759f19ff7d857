/*
 * Stores column values for entity classes in a dictionary keyed by name, and turns them into
 * database command parameters. Derived classes send their property getters and setters through
 * GetPropertyValue and SetPropertyValue, which reject any name that is not a public property of
 * the runtime type. CreateParameters walks the [TableType] properties by reflection and reads each
 * value back from the same dictionary. It then applies per-column rules: a stamped record time, a
 * blanked or kept XML text, and a zipped XML byte payload built in temp files from
 * GetTempFileName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Ionic.Zip;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Utility;

namespace Dorlevel.EFatura.DataObjects
{
    [ComVisible(true)]
    [Serializable]
    public class TBLBASE
    {
        /// <summary>
        /// Keys are exact, case-sensitive property names; a missing key and a stored null both read
        /// back as null.
        /// </summary>
        private readonly Dictionary<string, object> _backingStore = new Dictionary<string, object>();

        /// <summary>
        /// Checks the name against the runtime type's public properties before reading, so a
        /// misspelt name throws even if nothing was ever stored.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            if (GetType().GetProperty(propertyName) == null)
            {
                throw new System.Exception($"Field not found:{propertyName}");
            }

            if (!_backingStore.ContainsKey(propertyName))
            {
                return null;
            }

            return _backingStore[propertyName];
        }

        public void SetPropertyValue(string propertyName, object value)
        {
            // DBNull from a data reader is stored as null, so there is only one empty value; e.g.
            // SetPropertyValue("KDV", DBNull.Value) then reading KDV returns null.
            if (value == DBNull.Value)
            {
                value = null;
            }

            if (GetType().GetProperty(propertyName) == null)
            {
                throw new System.Exception($"Field not found:{propertyName}");
            }

            if (!_backingStore.ContainsKey(propertyName))
            {
                _backingStore.Add(propertyName, value);
            }
            else
            {
                _backingStore[propertyName] = value;
            }
        }

        /// <summary>
        /// Rebuilds cmd's parameters from every public [TableType] property, each named after its
        /// property. Returns the output parameter made for identityColumnName, or null when that
        /// name is null, empty or matches no marked property. Parameter order follows
        /// GetProperties, which the runtime does not promise to be declaration order.
        /// </summary>
        [ComVisible(false)]
        public DbParameter CreateParameters(DbCommand cmd, string identityColumnName = null, params string[] extraParams)
        {
            // Clearing first lets one command be reused across entities without stale or duplicate
            // parameters.
            cmd.Parameters.Clear();
            DbParameter identityParameter = null;
            var type = GetType();
            var properties = type.GetProperties();
            foreach (var property in properties)
            {
                var attrs = property.GetCustomAttributes(typeof(TableTypeAttribute), false);
                if (attrs.Length == 0)
                {
                    continue;
                }

                // The identity column gets an output parameter with no value, so the database can
                // return the generated key; the name match ignores case.
                if (!string.IsNullOrEmpty(identityColumnName) &&
                    property.Name.Equals(identityColumnName, StringComparison.InvariantCultureIgnoreCase))
                {
                    identityParameter = cmd.CreateParameter();
                    identityParameter.ParameterName = property.Name;
                    identityParameter.DbType = TypeMapper.GetDbType(property.PropertyType);
                    identityParameter.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(identityParameter);
                }
                else
                {
                    var propertyValue = GetPropertyValue(property.Name);
                    var parameter = cmd.CreateParameter();
                    parameter.ParameterName = property.Name;
                    parameter.DbType = TypeMapper.GetDbType(property.PropertyType);
                    // Unset or null values go out as DBNull, which providers need for SQL NULL.
                    parameter.Value = propertyValue == null ? DBNull.Value : propertyValue;
                    // The record-time column always gets the current local time, overriding any
                    // stored value.
                    if (parameter.ParameterName.Equals("KAYITTARIHI", StringComparison.InvariantCultureIgnoreCase))
                    {
                        parameter.Value = DateTime.Now;
                    }

                    if (parameter.ParameterName.Equals("XMLVERI", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Unless the caller passes the exact, case-sensitive string "KeepXmlVeri",
                        // the XML text column is sent as a single space.
                        if (extraParams == null || !extraParams.Any(t => t.Equals("KeepXmlVeri")))
                        {
                            parameter.Value = " ";
                        }
                    }

                    // A stored XMLBYTES value is sent as is. Only when it is unset is it derived
                    // from the stored XMLVERI, which still holds the full text even when the
                    // XMLVERI parameter above was blanked.
                    if (parameter.ParameterName.Equals("XMLBYTES", StringComparison.InvariantCultureIgnoreCase) &&
                        GetPropertyValue("XMLBYTES") == null)
                    {
                        var xmlVeri = GetPropertyValue("XMLVERI");
                        if (xmlVeri == null)
                        {
                            parameter.Value = DBNull.Value;                            
                        }
                        else
                        {
                            var tmpXmlPath = GetTempFileName("xml");
                            var zipFileName = GetTempFileName("zip");
                            // The XML is reparsed with whitespace kept and written as UTF-8
                            // without a byte order mark; malformed text makes LoadXml throw out of
                            // CreateParameters.
                            using (var writer = new XmlTextWriter(tmpXmlPath, new UTF8Encoding(false)))
                            {
                                var doc = new XmlDocument
                                {
                                    PreserveWhitespace = true
                                };
                                doc.LoadXml(xmlVeri.ToString());
                                doc.Save(writer);
                            }

                            if (File.Exists(zipFileName))
                            {
                                File.Delete(zipFileName);
                            }

                            using (var buffer = new MemoryStream(File.ReadAllBytes(tmpXmlPath)))
                            using (var streamWriter = new FileStream(zipFileName, FileMode.Create))
                            {
                                using (var zip = new ZipFile())
                                {
                                    // The archive holds one entry named after the temp XML file,
                                    // and the parameter receives the whole archive's bytes.
                                    zip.AddEntry(new FileInfo(tmpXmlPath).Name, buffer);
                                    zip.Save(streamWriter);
                                }
                            }

                            parameter.Value = File.ReadAllBytes(zipFileName);
                        }
                    }

                    // For non-SqlClient commands, the NOTE column of TBLEFATNOTES gets its
                    // provider type set by reflection; the null-conditional skips providers
                    // without that property.
                    if (!(cmd is System.Data.SqlClient.SqlCommand) && GetType() == typeof(TBLEFATNOTES) &&
                        parameter.ParameterName.Equals("NOTE"))
                    {
                        // ReSharper disable once PossibleNullReferenceException
                        var pi = parameter.GetType().GetProperty("OracleType");
                        // 4 -> OracleType.Clob
                        pi?.SetValue(parameter, 4, null);
                    }

                    cmd.Parameters.Add(parameter);
                }
            }

            return identityParameter;
        }

        /// <summary>
        /// Creates an empty, uniquely named temp file and registers it with EDocFileHelper. If any
        /// step throws, it falls back to Path.GetTempFileName, whose file keeps a .tmp name and is
        /// not registered.
        /// </summary>
        private string GetTempFileName(string extension)
        {
            try
            {
                var targetFileName = Path.Combine(Path.GetTempPath(), $"efatura_{Guid.NewGuid()}.{extension}");
                if (File.Exists(targetFileName))
                {
                    File.Delete(targetFileName);
                }

                using (new FileStream(targetFileName, FileMode.CreateNew))
                {
                }

                EDocFileHelper.Instance.AddTempFile(targetFileName);
                return targetFileName;
            }
            catch (System.Exception)
            {
                return Path.GetTempFileName();
            }
        }
    }
}
