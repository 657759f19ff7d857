using AlvoDex.LogoApp.Models;

namespace AlvoDex.Services
{
    /// <summary>
    /// The host's connection and user, as the managers need them.
    /// </summary>
    public static class AppOperationServices
    {
        public static string getConnectionString() => new Logic().DBInfo.SqlConnectionString;

        public static UserConfig getUserInformation() => AppHelper.Instance().GetUserConfig();
    }
}
