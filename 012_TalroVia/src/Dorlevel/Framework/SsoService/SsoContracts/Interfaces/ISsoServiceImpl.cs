using System.ServiceModel;
using Dorlevel.Framework.SsoService.SsoContracts.Request;
using Dorlevel.Framework.SsoService.SsoContracts.Response;

namespace Dorlevel.Framework.SsoService.SsoContracts.Interfaces
{
    /// <summary>
    /// This is a WCF service contract. Operation and parameter names form the wire contract, so
    /// renaming a method or parameter breaks callers on either side.
    /// </summary>
    [ServiceContract]
    public interface ISsoServiceImpl
	{
		[OperationContract]
		string GetAppConnectionString(int appId);

		[OperationContract]
		GetAppSettingsResponse GetAppSettings(GetAppSettingsRequest request);

		[OperationContract]
		GetLicensesResponse GetLicences(string packages);

		[OperationContract]
		VerifyUserResponse VerifyUser(VerifyUserRequest request);

		[OperationContract]
		AddLoginResponse AddNetOpenXLogin(AddLoginRequest request);

		[OperationContract]
		RemoveLoginResponse RemoveLogin(RemoveLoginRequest request);

		/// <summary>
		/// AuthenticateUser and LoginWithExistingLogin share the request and response types of
		/// AddNetOpenXLogin.
		/// </summary>
		[OperationContract]
		AddLoginResponse AuthenticateUser(AddLoginRequest request);

        [OperationContract]
		AddLoginResponse LoginWithExistingLogin(AddLoginRequest addLoginRequest);

		[OperationContract]
		GetAppLocalUserResponse GetAppLocalUser(GetAppLocalUserRequest request);

        [OperationContract]
		CheckLoginResponse CheckLogin(CheckLoginRequest request);

		/// <summary>
		/// The service's own settings, among them the proxy clients go out through.
		/// </summary>
		[OperationContract]
		GetServiceSettingsResponse GetServiceConfiguration();

		/// <summary>
		/// Whether the licence holds the module for the company with tax number vno; Success when
		/// it does.
		/// </summary>
		[OperationContract]
		BaseResponse CheckModuleDetail(int appId, int moduleNo, string vno);
	}
}
