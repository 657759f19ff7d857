/*
 * Builds and runs CRUD SQL for any entity class from its reflection metadata. The table name comes
 * from a TableAttribute or the type name plus "s", column names come from ColumnAttribute or the
 * property name, and the key is the property marked with KeyAttribute. Each public method asks the
 * helper methods for these names and builds a statement whose placeholders are named after the
 * entity's properties. It then opens a connection from the base class and lets Dapper bind the
 * entity's property values to those placeholders. GetRecordsByQuery can first write session values
 * into the database session context before running a query supplied by the caller.
 */
using Dapper;
using TalroVia.Helpers;
using TalroVia.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using static Dapper.SqlMapper;


namespace TalroVia.Repositories
{
    /// <summary>
    /// Subclasses change the target table by overriding GetTableName, and change whether Add writes
    /// key columns by overriding GetExcludeKey.
    /// </summary>
    public class GenericRepository<T> : BaseRepository, TalroVia.Interfaces.IGenericRepository<T> where T : class
    {
        public GenericRepository() : base()
        {
        }
        public GenericRepository(NetContextInfo pDorlevelSessionInfo,Dorlevel64BitServiceHelper pRestServiceManager) : base(pDorlevelSessionInfo, pRestServiceManager)
        {
        }

        /// <summary>
        /// When true, Add leaves key-marked properties out of both the INSERT column list and the
        /// VALUES list, so the key column is left for the database to fill.
        /// </summary>
        protected virtual bool GetExcludeKey()
        {
            return true;
        }

        public bool Add(T entity)
        {
            int result = 0;
            try
            {
                var excludeKey = GetExcludeKey();
                var tableName = GetTableName();
                // GetColumns and GetPropertyNames apply the same filter over the same property
                // order, so the n-th column lines up with the n-th placeholder; e.g. an Id [Key]
                // property plus Name with [Column("NAME")] gives "(NAME) VALUES (@Name)".
                var columns = GetColumns(excludeKey);
                var properties = GetPropertyNames(excludeKey);
                var query = $"INSERT INTO {tableName} ({columns}) VALUES ({properties})"; // SQL insert statement
                using (var connection = CreateConnection())
                {
                    // Dapper binds each @Name placeholder to the property of entity with the same
                    // name; the return value is the number of affected rows.
                    result = connection.Execute(query, entity);
                }
            }
            catch (Exception)
            {
            }
            // An exception during the insert leaves result at 0, so the caller gets false instead
            // of an exception.
            return result > 0;
        }
        public bool Delete(T entity)
        {
            int result = 0;
            try
            {
                var tableName = GetTableName();
                var keyColumnName = GetKeyColumnName();
                var keyPropertyName = GetKeyPropertyName();

                // Only the key property of entity needs a value here, because the WHERE clause
                // compares the key column (its Column name if set) with that property.
                var query = $"DELETE FROM {tableName} WHERE {keyColumnName} = @{keyPropertyName}"; // SQL delete statement
                using (var connection = CreateConnection())
                {
                    result = connection.Execute(query, entity);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result > 0;
        }

        public IEnumerable<T> GetAll()
        {
            IEnumerable<T> result = null;
            try
            {
                var tableName = GetTableName();
                var selectQuery = $"SELECT * FROM {tableName}"; // SQL select statement
                using (var connection = CreateConnection())
                {
                    // Dapper's Query buffers by default, so the rows are read into memory before
                    // the connection is disposed.
                    result = connection.Query<T>(selectQuery);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        public IEnumerable<T> GetRecordsByQuery(string query)
        {
            IEnumerable<T> result = null;
            try
            {
                using (var connection = CreateConnection())
                {
                    // The connection is opened explicitly so that the context-setting batch and
                    // the following query run on the same open session; if Dapper opened it, it
                    // would close it again after each call. The three values are passed as
                    // strings.
                    if (_DorlevelSessionInfo.isAssigned())
                    {
                        connection.Open();
                        GridReader session = connection.QueryMultiple(@"EXEC sp_set_session_context 'DORLEVEL_USER_ID', @DorlevelUserId; 
                        EXEC sp_set_session_context 'DORLEVEL_GROUP_ID', @DorlevelGroupId;
                        EXEC sp_set_session_context 'DORLEVEL_BRANCH_ID', @DorlevelBranchId;", new
                        {
                            DorlevelUserId = $"{_DorlevelSessionInfo.DorlevelUserId}",
                            DorlevelGroupId = $"{_DorlevelSessionInfo.Dorlevel_UserGrp}",
                            DorlevelBranchId = $"{_DorlevelSessionInfo.BranchId}"
                        });
                        var x = session.Read<string>().SingleOrDefault();
                    }

                    // The query text runs without parameters, so any values must already be
                    // written into it.
                    result = connection.Query<T>(query);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        public T GetById(int Id)
        {
            // Delegates to the string overload, e.g. 42 is passed as "42".
            return this.GetById(Id.ToString());
        }
        public T GetById(string Id)
        {
            IEnumerable<T> result = null;
            try
            {
                var tableName = GetTableName();
                var keyColumnName = GetKeyColumnName();
                var selectQuery = $"SELECT * FROM {tableName} WHERE {keyColumnName} = @Id"; // SQL select statement
                using (var connection = CreateConnection())
                {
                    result = connection.Query<T>(selectQuery, new { Id });
                }
            }
            catch (Exception)
            {
                throw;
            }
            // Returns the first matching row, or null when no row matches.
            return result?.FirstOrDefault();
        }

        public bool Update(T entity)
        {
            int result = 0;
            try
            {
                var tableName = GetTableName();
                var keyColumnName = GetKeyColumnName();
                var keyPropertyName = GetKeyPropertyName();
                // Key properties are left out of the SET list because the key appears only in the
                // WHERE clause; NotMapped properties are filtered inside the loop.
                var properties = GetProperties(true);
                var query = new StringBuilder();
                query.Append($"UPDATE {tableName} SET ");

                foreach (var prop in properties)
                {
                    var attrs = prop.GetCustomAttributes();
                    var isMapped = attrs.Any(x => x is NotMappedAttribute) == false;
                    if (isMapped)
                    {
                        var columnAttr = prop.GetCustomAttribute<ColumnAttribute>();
                        var name = prop.Name;
                        var fieldName = "";
                        if (columnAttr.isAssigned())
                        {
                            fieldName = columnAttr.Name;
                        }
                        else
                        {
                            fieldName = name;
                        }

                        // Each mapped property adds "column = @Property,", e.g. Name with
                        // [Column("NAME")] adds "NAME = @Name,".
                        query.Append($"{fieldName} = @{name},");

                    }
                }
                // Removes the trailing comma left by the last SET item before the WHERE clause is
                // appended.
                query.Remove(query.Length - 1, 1);
                query.Append($" WHERE {keyColumnName} = @{keyPropertyName}");
                using (var connection = CreateConnection())
                {
                    result = connection.Execute(query.ToString(), entity);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result > 0;
        }


        #region HELPER METHODS

        /// <summary>
        /// Without a TableAttribute, an entity class named Order maps to the table "Orders".
        /// </summary>
        public virtual string GetTableName()
        {
            string result = "";
            Type entityType = typeof(T);

            var tableAttr = entityType.GetCustomAttribute<TableAttribute>();
            if (tableAttr != null)
            {
                result = tableAttr.Name;
                return result;
            }

            return entityType.Name + "s";
        }
        /// <summary>
        /// Uses the first property in reflection order that carries KeyAttribute. It returns that
        /// property's ColumnAttribute name when present, otherwise the property name, and null when
        /// no property is a key.
        /// </summary>
        public static string GetKeyColumnName()
        {
            var properties = typeof(T).GetProperties();

            foreach (var prop in properties)
            {
                var keyAttributes = prop.GetCustomAttributes(typeof(KeyAttribute), true);
                if (keyAttributes != null && keyAttributes.Length > 0)
                {
                    var columnAttributes = prop.GetCustomAttributes(typeof(ColumnAttribute), true);
                    if (columnAttributes != null && columnAttributes.Length > 0)
                    {
                        var columnAttribute = (ColumnAttribute)columnAttributes[0];
                        return columnAttribute.Name;
                    }
                    else
                    {
                        return prop.Name;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Skips NotMapped properties and, when excludeKey is true, key properties.
        /// </summary>
        private string GetColumns(bool excludeKey = false)
        {
            var type = typeof(T);
            var columns = string.Join(", ", type.GetProperties()
                        .Where(p => (!excludeKey || !p.IsDefined(typeof(KeyAttribute))) && !p.IsDefined(typeof(NotMappedAttribute)))
                        .Select(p =>
                        {
                            var columnAttribute = p.GetCustomAttribute<ColumnAttribute>();
                            return columnAttribute == null ? p.Name : columnAttribute.Name;
                        }));
            return columns;
        }
        protected string GetPropertyNames(bool excludeKey = false)
        {
            IEnumerable<PropertyInfo> props = typeof(T).GetProperties().Where(p => (!excludeKey || p.GetCustomAttribute<KeyAttribute>() == null) && !p.IsDefined(typeof(NotMappedAttribute)));

            return string.Join(", ", props.Select(p => "@" + p.Name));
        }
        /// <summary>
        /// Unlike GetColumns, this does not filter NotMappedAttribute; Update does that check
        /// itself.
        /// </summary>
        protected IEnumerable<PropertyInfo> GetProperties(bool excludeKey = false)
        {
            return typeof(T).GetProperties().Where(p => (!excludeKey || p.GetCustomAttribute<KeyAttribute>() == null));
        }

        /// <summary>
        /// Supplies the placeholder name for WHERE clauses in Delete and Update; returns null when
        /// no property is a key.
        /// </summary>
        protected string GetKeyPropertyName()
        {
            var properties = typeof(T).GetProperties().Where(p => p.GetCustomAttribute<KeyAttribute>() != null);
            if (properties.Any())
            {
                return properties.FirstOrDefault().Name;
            }
            return null;
        }

        #endregion
    }

}
