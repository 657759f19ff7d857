/*
 * Result codes numbered implicitly in declared order, from Success as 0 to SubscriptionExpired as
 * 23. Inserting or reordering members shifts every later value wherever the numbers are stored or
 * compared.
 */
namespace Dorlevel.Framework.SsoService.SsoContracts.Enums
{
    public enum ResultCodes
    {
        Success,
        Warning,
        Error,
        UserNotFound,
        PasswordInvalid,
        DisabledUser,
        NotAuthorized,
        RemoteSessionViolation,
        LoggedInFromDifferentUid,
        MaxUserCountExceeded,
        RemoteAccessOnlyAllowedInWindows,
        NetFramework20MustBeInstalledOnRemoteMachine,
        BadRequest,
        PasswordCannotBeEmpty,
        AlreadyMappedSsoUser,
        UsernameAlreadyExist,
        UserNotFoundInDomain,
        ChangePassword,
        ActivationExpired,
        AppNotFound,
        AppRestricted,
        ReadOnlyPackage,
        IDMException,
        SubscriptionExpired,
    }
}
