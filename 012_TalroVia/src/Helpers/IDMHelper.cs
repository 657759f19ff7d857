/*
 * Reads and writes the IDM columns of the SSOUSER table through one BaseRepository. Callers share
 * the instance that Self creates on first use. The two lookups map in opposite directions between
 * an SSOUSER ID and its IDMUSERID, and each takes only the first returned row.
 * MatchSSOUserByIDMUser writes the IDM email, id and name onto a single SSOUSER row.
 */
using NetOpenX.Rest.Core.Helper;
using TalroVia.Repositories;

namespace TalroVia.Helpers
{
    public class IDMHelper
    {
        public IDMHelper()
        {
            _baseRepository = new BaseRepository();
        }

        private static IDMHelper _idmHelper;
        private static object lockMe = new();


        private BaseRepository _baseRepository;

        public static IDMHelper Self
        {
            get
            {
                // The second check inside the lock keeps two threads that both saw no instance
                // from each creating one.
                if (_idmHelper.isNotAssigned())
                {
                    lock (lockMe)
                    {
                        if (_idmHelper.isNotAssigned())
                            _idmHelper = new IDMHelper();
                    }
                }
                return _idmHelper;
            }
        }

        /// <summary>
        /// Returns the ID of the first SSOUSER row with this IDMUSERID, or 0 when there is no row
        /// or no dataset. Single quotes are doubled, so O'Neil is sent as O''Neil inside the
        /// literal. A null id interpolates as nothing, so the query compares against ''.
        /// </summary>
        public int CheckSSOUserIDMUserMatched(string idmUserId)
        {
            var result = 0;
            var ssoUserDataSet = _baseRepository.ExecuteCustomSQL($"SELECT ID FROM SSOUSER WHERE IDMUSERID = '{idmUserId?.Replace("'", "''")}'");
            if (ssoUserDataSet.isAssigned())
            {
                for (int rowIndex = 0; rowIndex < ssoUserDataSet.Count(); rowIndex++)
                {
                    var rowData = ssoUserDataSet.ElementAt(rowIndex);
                    result = rowData.ID;
                    // Because of the break, only row 0 is ever read.
                    break;
                }
            }
            return result;
        }

        public string GetIDMUserIdBySSOUserId(string ssoUserId)
        {
            var result = "";
            // Input that is not numeric returns "" without querying; for example, "12a" gives "".
            // Parsing to long means only digits reach the unquoted WHERE clause.
            if (!long.TryParse(ssoUserId, out var ssoUserIdValue))
                return result;
            var ssoUserDataSet = _baseRepository.ExecuteCustomSQL($"SELECT IDMUSERID FROM SSOUSER WHERE ID = {ssoUserIdValue}");
            if (ssoUserDataSet.isAssigned())
            {
                for (int rowIndex = 0; rowIndex < ssoUserDataSet.Count(); rowIndex++)
                {
                    var rowData = ssoUserDataSet.ElementAt(rowIndex);
                    result = rowData.IDMUSERID;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Overwrites all three IDM columns of the row with ID pSSOUserId. A null argument becomes
        /// '' rather than NULL, because interpolating null writes nothing between the quotes.
        /// </summary>
        internal void MatchSSOUserByIDMUser(int pSSOUserId, string pIdmEmail, string pIdmUserId, string pIdmUserName)
        {
            var result = _baseRepository.ExecuteCustomSQL($@"
                UPDATE SSOUSER
                SET
                    IDMEMAIL = '{pIdmEmail?.Replace("'", "''")}'
                    ,IDMUSERID = '{pIdmUserId?.Replace("'", "''")}'
                    ,IDMUSERNAME = '{pIdmUserName?.Replace("'", "''")}'
                WHERE ID={pSSOUserId}");
        }
    }
}
