/*
 * Turns the query-string parameters of an HTTP request into SQL text for a table mapped to a
 * class. RequestParamManager parses limit, offset, orderby, fields, filter, search and count, and
 * keeps any other parameter as a raw "key=value" pair. QueryManager holds one RequestParamManager
 * in qpm and fills the placeholders of a template chosen by ConnectionHelper.Self.DbProvider.
 * GenerateSimpleQuery, GenerateSelectQuery, GenerateCountQuery and Reset all dereference qpm, so
 * LoadQueryParams must run before any of them. Sort and field names are resolved against the
 * class's properties. RequestParamManager also rebuilds paging URLs from its own state.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Data.SqlClient;
using TalroVia.Attributes;
using TalroVia.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalroVia.Helpers
{
    #region Const
    #region Select
    public class QueryManager
    {
        #region Query Templates

        /// <summary>
        /// Used for SQL Server versions that support OFFSET/FETCH. OFFSET is the zero-based number
        /// of rows to skip and FETCH NEXT is a row count, so #ENDOFFSET# receives Limit here, not
        /// an end position.
        /// </summary>
        const string SelectPagingQueryText =
        "SELECT #COLUMNS# FROM #TABLE# #NOLOCK# #WHERE# ORDER BY #ORDERBY# OFFSET #OFFSET# ROWS FETCH NEXT #ENDOFFSET# ROWS ONLY";

        /// <summary>
        /// ROW_NUMBER starts at 1 and BETWEEN includes both ends, so GenerateSelectQuery passes
        /// Offset+1 and Offset+Limit. For example, Offset 20 and Limit 10 select RN 21 through 30.
        /// </summary>
        const string SelectPagingQueryTextSqlOldVersions =
           "SELECT #COLUMNS# " +
           "FROM (SELECT ROW_NUMBER() OVER(  ORDER BY #ORDERBY#)  AS RN, * " +
           "FROM #TABLE# #NOLOCK# " +
           "#WHERE#) AS A " +
           "WHERE RN BETWEEN #OFFSET# AND #ENDOFFSET#";

        /// <summary>
        /// Same ROW_NUMBER scheme as the older SQL Server template, without a lock hint. #COLUMNS#
        /// appears twice: once in the outer list and once after "#TABLE#." in the inner list.
        /// </summary>
        const string SelectPagingQueryTextOracle =
            "SELECT #COLUMNS# FROM (SELECT ROW_NUMBER() OVER (ORDER BY #ORDERBY#) R,#TABLE#.#COLUMNS# FROM #TABLE# #WHERE#) WHERE R BETWEEN #OFFSET# and #ENDOFFSET#";

        const string SelectDistinctPagingQueryText =
            "SELECT #COLUMNS# FROM " +
            "(SELECT ROW_NUMBER() OVER(  ORDER BY #ORDERBY#)  AS RN, T1.#DISTINCT# " +
            "FROM (SELECT DISTINCT #DISTINCT# FROM #TABLE# (NOLOCK)) AS T1) AS A " +
            "WHERE RN BETWEEN #OFFSET# AND #ENDOFFSET#";


        const string SelectDistinctPagingQueryTextOracle =
           "SELECT #COLUMNS# FROM (SELECT ROW_NUMBER() OVER (ORDER BY #ORDERBY#) AS RN, T1.#DISTINCT# FROM (SELECT DISTINCT #DISTINCT# FROM #TABLE# ) T1) A WHERE RN BETWEEN #OFFSET# and ENDOFFSET#";


        /// <summary>
        /// Unpaged templates used by GenerateSimpleQuery and GenerateCustomQuery. #WHERE# receives
        /// either an empty string or a complete clause that starts with "WHERE".
        /// </summary>
        const string SelectAllSubWithINQueryText =
            "SELECT * FROM  #TABLE# (NOLOCK) #WHERE#";
        const string SelectAllSubWithINQueryTextOracle =
            "SELECT * FROM  #TABLE# #WHERE#";

        /// <summary>
        /// Uses the same #WHERE# text as the select query, so the count covers the filtered and
        /// searched rows, not the whole table.
        /// </summary>
        const string SelectPagingTotalCountQueryText =
            "SELECT COUNT(*) AS _COUNT FROM #TABLE# #WHERE#";
        #endregion

        #endregion
        /// <summary>
        /// Stays null until LoadQueryParams is called.
        /// </summary>
        public RequestParamManager qpm;

        public void LoadQueryParams(HttpRequest request)
        {
            qpm = new RequestParamManager(request);
        }
        
        /// <summary>
        /// An explicit table name wins. The table attribute's Name is used only when no name is
        /// passed. For example, an empty name with attribute Name "Orders" on MsSql gives "SELECT *
        /// FROM  Orders (NOLOCK) " followed by the where clause.
        /// </summary>
        public string GenerateSimpleQuery(Type classType, string _tableName)
        {
            var table = _tableName;

            var ta = classType.GetTableAttribute();
            if (ta.Name.isAssigned() && _tableName.isNotAssigned())
            {
                table = ta.Name;
            }

            var qText = GetSimpleQueryTemplate();
            qText = qText.Replace("#TABLE#", table);
            qText = qText.Replace("#WHERE#", qpm.GetWhereQuery(classType));
            return qText; ;
        }

        /// <summary>
        /// Postgre throws NotImplementedException. Any provider not listed falls back to the MsSql
        /// text.
        /// </summary>
        private string GetSimpleQueryTemplate()
        {
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    return SelectAllSubWithINQueryText;
                case DbProviderType.Oracle:
                    return SelectAllSubWithINQueryTextOracle;
                case DbProviderType.Postgre:
                    throw new NotImplementedException();
                default:
                    return SelectAllSubWithINQueryText;
            }
        }

        /// <summary>
        /// For a provider not listed, this returns the unpaged template. That template has no
        /// #ORDERBY#, #OFFSET# or #ENDOFFSET# placeholders, so GenerateSelectQuery's paging
        /// replacements find nothing to change.
        /// </summary>
        private string GetPagingQueryTemplate()
        {
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    if (!ConnectionHelper.Self.IsMSSQLOldVersion)
                    {
                        return SelectPagingQueryText;
                    }
                    else
                    {
                        return SelectPagingQueryTextSqlOldVersions;
                    }
                case DbProviderType.Oracle:
                    return SelectPagingQueryTextOracle;
                case DbProviderType.Postgre:
                    throw new NotImplementedException();
                default:
                    return SelectAllSubWithINQueryText;
            }
        }

        /// <summary>
        /// The caller's condition is inserted verbatim after "WHERE", so it must be SQL without the
        /// keyword. The table always comes from the attribute, and qpm is not used, so
        /// LoadQueryParams is not required here.
        /// </summary>
        public string GenerateCustomQuery(Type classType, string pWhere)
        {
            var ta = classType.GetTableAttribute();
            var table = ta.Name;

            var qText = GetSimpleQueryTemplate();
            qText = qText.Replace("#TABLE#", table);
            qText = qText.Replace("#WHERE#", $" WHERE {pWhere}");
            return qText; ;
        }


        /// <summary>
        /// Fills the paging template in a fixed order. The offset values depend on the dialect:
        /// OFFSET/FETCH takes a skip count and a row count, while the ROW_NUMBER templates take
        /// first and last row numbers.
        /// </summary>
        public string GenerateSelectQuery(Type classType, string _tableName = "", bool pUseNoLock = true)
        {
            var table = _tableName;

            var ta = classType.GetTableAttribute();
            if (ta.isAssigned() && ta.Name.isAssigned() && _tableName.isNotAssigned())
            {
                table = ta.Name;
            }


            var qText = GetPagingQueryTemplate();
            qText = qText.Replace("#NOLOCK#", GetNoLockText(pUseNoLock));
            qText = qText.Replace("#TABLE#", table);
            // OFFSET/FETCH and ROW_NUMBER need an order; with no sort and no unique column the rows keep none.
            var orderBy = qpm.GetSortQuery(classType);
            // The GetSortQuery call just before this line can also add the attribute's unique
            // columns to qpm.Sort, so later calls such as GetNewFullUrl see those items too.
            qText = qText.Replace("#ORDERBY#", orderBy.isAssigned() ? orderBy : "(SELECT NULL)");
            var where = qpm.GetWhereQuery(classType);
            qText = qText.Replace("#WHERE#", where);
            qText = qText.Replace("#COLUMNS#", qpm.GetColumn(classType));
            // Worked example with Offset 20 and Limit 10. Modern MsSql gets "OFFSET 20 ROWS FETCH
            // NEXT 10". Older MsSql and Oracle get "BETWEEN 21 AND 30".
            qText = qText.Replace("#OFFSET#", (ConnectionHelper.Self.IsMSSQLOldVersion || ConnectionHelper.Self.DbProvider == DbProviderType.Oracle) ? (qpm.Offset + 1).ToString() : qpm.Offset.ToString());
            qText = qText.Replace("#ENDOFFSET#", (ConnectionHelper.Self.IsMSSQLOldVersion || ConnectionHelper.Self.DbProvider == DbProviderType.Oracle) ? (qpm.Offset + qpm.Limit).ToString() : qpm.Limit.ToString());
            return qText;
        }

        /// <summary>
        /// Offset, Limit, Sort and Fields are ignored. The result counts every row matching the
        /// filter and search, which can serve as the totalCount argument of GetNewFullUrl.
        /// </summary>
        public string GenerateCountQuery(Type classType, string _tableName = "", bool pUseNoLock = true)
        {
            var table = _tableName;

            var ta = classType.GetTableAttribute();
            if (ta.isAssigned() && ta.Name.isAssigned() && _tableName.isNotAssigned())
            {
                table = ta.Name;
            }


            var qText = SelectPagingTotalCountQueryText;
            qText = qText.Replace("#TABLE#", table);
            var where = qpm.GetWhereQuery(classType);
            qText = qText.Replace("#WHERE#", where);

            return qText;
        }

        /// <summary>
        /// Only MsSql gets the "(NOLOCK)" table hint. Oracle and unknown providers get an empty
        /// string.
        /// </summary>
        private string GetNoLockText(bool pUseNoLock)
        {
            switch (ConnectionHelper.Self.DbProvider)
            {
                case DbProviderType.MsSql:
                    if (pUseNoLock)
                        return "(NOLOCK)";
                    else
                        return "";
                case DbProviderType.Oracle:
                    return "";
                case DbProviderType.Postgre:
                    throw new NotImplementedException();
                default:
                    return "";
            }
        }

        /// <summary>
        /// Restores the paging, sort, field, filter, search and custom-parameter state, but keeps
        /// Url, UrlQuery and Version. The default Limit here is 20, while the constructor defaults
        /// to 10.
        /// </summary>
        public void Reset()
        {
            qpm.Count = false;
            qpm.Filter = "";
            qpm.Fields = new List<string>();
            qpm.SearchText = "";
            qpm.Sort = new List<SortParam>();
            qpm.Limit = 20;
            qpm.Offset = 0;
            qpm.CustomParam = new List<string>();
        }
  

    }
    #endregion

    /// <summary>
    /// Parsed view of one request's query string and route version. QueryManager uses it to build
    /// SQL, and GetNewFullUrl uses it to rebuild paging links.
    /// </summary>
    public class RequestParamManager
    {
        public string Url { get; set; }
        public string UrlQuery { get; set; }
        public int Limit { get; set; }
        public int Offset { get; set; }
        public string SearchText { get; set; }
        public List<SortParam> Sort { get; set; }
        public List<string> Fields { get; set; }
        public string Filter { get; set; }
        public bool Count { get; set; }
        public string JsonContent { get; set; }
        public string Version { get; set; }
        public List<string> CustomParam { get; set; }

        public RequestParamManager(HttpRequest request)
        {

            // With a null request the constructor returns here. The lists stay null and Limit
            // stays 0, because the default of 10 below is never reached.
            if (request.isNotAssigned()) return;
            Sort = new List<SortParam>();
            CustomParam = new List<string>();
            Fields = new List<string>();

            JsonContent = "application/json; charset=UTF-8";

            Version = getRequestVersion(request);

            var q = request.Query;

            // Url is the address without its query string and is the base for GetNewFullUrl.
            // UrlQuery keeps the original query, including its leading "?".
            var uri = new Uri(request.GetDisplayUrl());
            Url =
                string.Format("{0}://{1}{2}",
                    uri.Scheme,
                    uri.Authority,
                    uri.LocalPath);
            UrlQuery = uri.Query;

            if (q.isAssigned() && q.Any())
            {
                foreach (var iQuery in q)
                {
                    // Keys are matched after trimming and lowercasing, so "Limit" and " limit "
                    // are treated the same.
                    switch (iQuery.Key.Trim().ToLowerInvariant())
                    {
                        case "limit":
                            Limit = getIntValue(iQuery.Value);
                            break;
                        case "offset":
                            Offset = getIntValue(iQuery.Value);
                            break;
                        case "orderby":
                            this.Sort = getSortListValue(iQuery.Value);
                            break;
                        case "fields":
                            this.Fields = getStringListValue(iQuery.Value);
                            break;
                        case "filter":
                            this.Filter = iQuery.Value;
                            break;
                        case "search":
                            this.SearchText = iQuery.Value;
                            break;
                        case "count":
                            Count = getBoolValue(iQuery.Value);
                            break;
                        default:
                            // Unrecognised keys are stored as "key=value" with the key trimmed,
                            // and GetNewFullUrl appends them unchanged.
                            CustomParam.Add(iQuery.Key.Trim() + "=" + (string)iQuery.Value);
                            break;
                    }
                }

            }

            // A missing, zero or unparsable limit becomes 10. A negative value is left as it is.
            if (Limit == 0)
            {
                Limit = 10;
            }

        }

        /// <summary>
        /// Flags are checked in the order isFirst, isNext, isPrev. With Offset 20, Limit 10 and
        /// totalCount 45, isNext gives offset=30. At Offset 40, isNext gives an empty string
        /// because 50 is not below 45. From Offset 5, isPrev gives an empty string because 5 - 10
        /// is negative.
        /// </summary>
        public string GetNewFullUrl(bool isFirst = false, bool isNext = false, bool isPrev = false,int totalCount = 0)
        {
            var result = Url;

            var partOfQuery = string.Format("limit={0}", Limit.ToString());
            if (isFirst)
            {
                partOfQuery += string.Format("&offset={0}", 0);
            }
            else if (isNext)
            {
               
                if((Offset + Limit) < totalCount)
                {
                    partOfQuery += string.Format("&offset={0}", Offset + Limit);
                }
                else
                {
                    return string.Empty;
                }
            }
            else if (isPrev)
            {
                if((Offset - Limit) >= 0)
                {
                    partOfQuery += string.Format("&offset={0}", Offset - Limit);
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                partOfQuery += string.Format("&offset={0}", Offset);
            }

            // Each sort item is written through SortParam.ToString, for example "Name ASC", joined
            // with commas.
            if (Sort.HasItems())
            {
                bool firstX = true;
                string orderByPart = "";

                foreach (var iSort in Sort)
                {
                    if (firstX)
                    {
                        firstX = false;
                    }
                    else
                    {
                        orderByPart += ",";
                    }

                    orderByPart += iSort.ToString();
                }

                partOfQuery += string.Format("&orderby={0}", orderByPart);
            }

            if (Fields.HasItems())
            {
                bool firstF = true;
                string fieldsPart = "";

                foreach (var iFields in Fields)
                {
                    if (firstF)
                    {
                        firstF = false;
                    }
                    else
                    {
                        fieldsPart += ",";
                    }

                    fieldsPart += iFields;
                }

                partOfQuery += string.Format("&fields={0}", fieldsPart);
            }

            if (Count)
            {
                partOfQuery += string.Format("&count={0}", "true");
            }

            if (Filter.isAssigned())
            {
                partOfQuery += string.Format("&filter={0}", Filter);
            }

            if (CustomParam.HasItems())
            {
                foreach (var iCParam in CustomParam)
                {
                    partOfQuery = partOfQuery + "&" + iCParam;
                }
            }

            if (partOfQuery.isNotAssigned())
            {
                return result;
            }

            return string.Format("{0}?{1}", result, partOfQuery);
        }

        /// <summary>
        /// When no sort was requested, the attribute's comma-separated UniqueColumn entries are
        /// added permanently to Sort as ASC items. Items whose column matches a property are
        /// written with the property's own Name. Unmatched items are dropped when CheckFromProperty
        /// is true; otherwise they are written verbatim. An empty Sort gives "".
        /// </summary>
        public string GetSortQuery(Type classType)
        {

            if (!Sort.HasItems())
            {
                var ta = classType.GetTableAttribute();
                if (ta.isAssigned() && ta.UniqueColumn.isAssigned())
                {
                    var columns = ta.UniqueColumn.Split(',');

                    foreach (var col in columns)
                    {
                        Sort.Add(new SortParam()
                        {
                            Column = col,
                            SortType = SortParamType.ASC,
                            CheckFromProperty = true
                        });
                    }
                }
            }

            if (Sort.HasItems())
            {
                string orderByPart = "";
                bool firstX = true;

                foreach (var iSort in Sort)
                {
                    var tempProp = classType.GetPropertyInfoOfClass(iSort.Column);

                    if (tempProp.isAssigned())
                    {
                        if (firstX)
                        {
                            firstX = false;
                        }
                        else
                        {
                            orderByPart += ",";
                        }

                        // Enum ToString yields the member name, so this writes, for example,
                        // "ProductCount DESC".
                        orderByPart += string.Format("{0} {1}", tempProp.Name, iSort.SortType.ToString());
                    }
                    else
                    {
                        if (!iSort.CheckFromProperty)
                        {
                            if (firstX)
                            {
                                firstX = false;
                            }
                            else
                            {
                                orderByPart += ",";
                            }

                            orderByPart += iSort.ToString();
                        }
                    }

                }

                return orderByPart;
            }

            return "";
        }

        /// <summary>
        /// Filter holds OData text, and GetWhereQuery converts all of it, so the appended condition
        /// must be written in OData syntax too.
        /// </summary>
        public void FilterAppendCondition(string condition)
        {
            if (Filter.isAssigned())
            {
                Filter = Filter + " AND " + condition;
            }
            else
            {
                Filter = condition;
            }
        }

        /// <summary>
        /// Returns "" when there is neither a filter nor a search. A search with no attribute
        /// SearchColumns is ignored. Example: no filter, search "a'b", columns Name and Code gives
        /// "WHERE ( Name LIKE '%a''b%' OR Code LIKE '%a''b%')".
        /// </summary>
        public string GetWhereQuery(Type classType)
        {
            string whereClause = "";

            if (Filter.isAssigned())
            {
                whereClause = "WHERE (" + OdataHelper.ConvertODataFilterToMSSQLWhereClause(Filter, classType) + ")";
            }

            if (SearchText.isAssigned())
            {
                var ta = classType.GetTableAttribute();

                if (ta.isAssigned() && ta.SearchColumns.isAssigned() && ta.SearchColumns.Length != 0)
                {
                    if (whereClause.isAssigned())
                    {
                        whereClause += " AND";
                    }
                    else
                    {
                        whereClause = "WHERE";
                    }

                    string searchClause = "";
                    // Doubling each single quote makes a quote typed in the search text a literal
                    // character inside the '%...%' pattern.
                    var safeSearchText = this.SearchText.Replace("'", "''");

                    foreach (var sCol in ta.SearchColumns)
                    {
                        if (searchClause.isAssigned())
                        {
                            searchClause += " OR";
                        }

                        searchClause += $" {sCol} LIKE '%{safeSearchText}%'";
                    }

                    whereClause = whereClause + " (" + searchClause + ")";
                }

            }

            return whereClause;
        }


        /// <summary>
        /// Requested fields that match no property are dropped, and matches use the property's own
        /// Name. If no fields were requested, or none match, the result is "*".
        /// </summary>
        public string GetColumn(Type classType)
        {
            if (Fields.HasItems())
            {
                List<string> columns = new List<string>();

                foreach (var iField in Fields)
                {
                    var tempProp = classType.GetPropertyInfoOfClass(iField);
                    if (tempProp.isAssigned())
                    {
                        columns.Add(tempProp.Name);
                    }
                }

                if (columns.HasItems())
                {
                    string returnColumn = "";
                    bool firstX = true;
                    foreach (var iColumn in columns)
                    {
                        if (firstX)
                        {
                            firstX = false;
                        }
                        else
                        {
                            returnColumn += ",";
                        }

                        returnColumn += iColumn;
                    }

                    return returnColumn;
                }
                else
                {
                    return "*";
                }
            }
            else
            {
                return "*";
            }
        }

        public void AddSortItem(SortParam prm)
        {
            this.Sort.Add(prm);
        }

        #region help func

        /// <summary>
        /// Reads the "version" route value with the invariant culture. A missing or unparsable
        /// value gives 0, and the result is formatted with one decimal, so 2 becomes "2.0".
        /// </summary>
        private string getRequestVersion(HttpRequest request)
        {
            double result = 0D;
            if (request.RouteValues.ContainsKey("version"))
            {
                try
                {
                    result = Convert.ToDouble(request.RouteValues["version"], CultureInfo.InvariantCulture);
                }
                catch { }
            }

            return result.ToString("0.0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// TryParse sets result to 0 on failure, so any unparsable text yields 0.
        /// </summary>
        private int getIntValue(string val)
        {
            int result = 0;
            Int32.TryParse(val, out result);
            return result;
        }

        /// <summary>
        /// Case-insensitive: "true", "1" and "e" give true, and anything else gives false.
        /// </summary>
        private bool getBoolValue(string val)
        {
            var preVal = val.ToUpperInvariant();
            if (preVal == "TRUE" || preVal == "1" || preVal == "E")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Example: " a, b ,c" becomes ["a", "b", "c"]. An empty value gives a single empty entry.
        /// </summary>
        private List<string> getStringListValue(string val)
        {
            val = val.Trim();
            var result = new List<string>();
            result = val.Split(',').ToList();
            for (int iC = 0; iC < result.Count(); iC++)
            {
                result[iC] = result[iC].Trim();
            }
            return result;
        }

        /// <summary>
        /// Each comma-separated part is split on a space into column and direction. "ProductCount
        /// desc, Name" gives ProductCount DESC, plus Name with SortType left at the enum default. A
        /// second word equal to "asc" in any case gives ASC, and any other second word gives DESC.
        /// </summary>
        private List<SortParam> getSortListValue(string val)
        {
            val = val.Trim();
            var result = new List<SortParam>();
            //ProductCount desc
            var tempList = new List<string>();
            tempList = val.Split(',').ToList();

            for (int iC = 0; iC < tempList.Count(); iC++)
            {
                var tempDefList = new List<string>();
                tempDefList = tempList[iC].Trim().Split(' ').ToList();
                if (tempDefList.Count > 0)
                {
                    SortParam tempSP = new SortParam();

                    tempSP.Column = tempDefList[0];
                    if (tempDefList.Count > 1)
                    {
                        tempSP.SortType = (tempDefList[1].ToUpperInvariant() == SortParamType.ASC.ToString() ? SortParamType.ASC : SortParamType.DESC);
                    }
                    tempSP.CheckFromProperty = true;
                    result.Add(tempSP);
                }
            }

            return result;
        }

        #endregion



        /// <summary>
        /// Unlike GetSortQuery, this does no property lookup and writes full direction words.
        /// Example: "Name ascending,Price descending". An empty Sort gives "".
        /// </summary>
        public string GetDynamicSortExpression()
        {
            string parameter = "";

            foreach (var iSort in Sort)
            {
                string sortOrder = iSort.SortType == SortParamType.ASC ? "ascending" : "descending";

                parameter += (parameter != "" ? "," : "") + iSort.Column + " " + sortOrder;
            }

            return parameter;
        }
    }
    /// <summary>
    /// One ORDER BY item. ToString gives "Column DIRECTION", which both GetNewFullUrl and the
    /// verbatim branch of GetSortQuery use.
    /// </summary>
    public class SortParam
    {
        public string Column { get; set; }
        public SortParamType SortType { get; set; }
        /// <summary>
        /// When true, GetSortQuery drops the item if Column matches no property of the class. Every
        /// item parsed from the request or added from UniqueColumn sets this to true.
        /// </summary>
        public bool CheckFromProperty { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1}", this.Column, this.SortType.ToString());
        }
    }
}
