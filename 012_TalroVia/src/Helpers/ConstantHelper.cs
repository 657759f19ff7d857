/*
 * Token lifetimes in minutes from the service parameters, where a non-positive setting becomes
 * 129600 minutes, which is 90 days.
 */
using TalroVia.Helpers;

namespace TalroVia.Helpers
{
    public static class ConstantHelper
    {
        public const double InfinityDay = 90.00;
        public const int AppId = 0;

        public static double AccessTokenTimeOutMinutes { get { return Convert.ToDouble(ServiceParamManager.Self.Param.AccessTokenTimeOut <= 0 ? 129600 : ServiceParamManager.Self.Param.AccessTokenTimeOut); } }

        public static double RefreshTokenTimeOutMinutes { get { return Convert.ToDouble(ServiceParamManager.Self.Param.RefreshTokenTimeOut <= 0 ? 129600 : ServiceParamManager.Self.Param.RefreshTokenTimeOut); } }
        /// <summary>
        /// The larger of the two; e.g. access 60 with refresh 0 gives 129600.
        /// </summary>
        public static double TokenTimeOutMinutes { get { return AccessTokenTimeOutMinutes > RefreshTokenTimeOutMinutes ? AccessTokenTimeOutMinutes : RefreshTokenTimeOutMinutes; } }
    }

}
