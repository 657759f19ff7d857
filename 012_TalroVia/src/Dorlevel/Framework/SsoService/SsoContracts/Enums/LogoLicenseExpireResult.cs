/*
 * Outcomes of a licence expiry check, numbered implicitly in declared order from Expired as 0 to
 * ActivationAndSubscriptionExpired as 9.
 */
namespace Dorlevel.Framework.SsoService.SsoContracts.Enums
{
    public enum LogoLicenseExpireResult
    {
        Expired,
        ExpiredWithAllowed,
        GoingToExpire,
        LicenseNotFound,
        Ok,
        NotALogoProduct,
        SubscriptionExpired,
        SubscriptionExpiredWithAllowed,
        GoingToSubscriptionExpired,
        ActivationAndSubscriptionExpired
    }
}
