/*
 * One contract runs raw SQL, sets session and language state, looks up user group codes and opens
 * a test connection. The other initializes a service from task parameters.
 */
using TalroVia.Helpers;
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IBaseRepository
    {
        IEnumerable<dynamic> ExecuteCustomSQL(string _SQL);

        void SetNetSession(NetContextInfo PDorlevelSessionInfo);

        void SetLangPack(string pLangCode);

        int GetUserGroupCode(string pCompany, string pBranchId, int pSSOUserId);

        void OpenForTestConnection();
    }

    public interface IBaseService
    {
        void InitService(TaskParams taskParams);
    }
}
