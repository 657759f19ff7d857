/*
 * Static facade over one BaseRepository created in the static constructor; each method passes its
 * arguments unchanged to that shared instance and returns its result.
 */
using TalroVia.Interfaces;
using TalroVia.Repositories;

namespace TalroVia.Helpers
{
    public static class CommonDbHelper
    {
        static IBaseRepository _baseRepository = null;

        static CommonDbHelper()
        {
            _baseRepository = new BaseRepository();
        }

        public static void OpenForTestConnection()
        {
            _baseRepository.OpenForTestConnection();
        }

        public static int GetUserGroupCode(string pCompany, string pBranchId, int pSSOUserId)
        {
            return _baseRepository.GetUserGroupCode(pCompany, pBranchId, pSSOUserId);
        }


    }
}
