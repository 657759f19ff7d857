/*
 * App name strings; ParameterManager compares the app name with the same DORLEVEL text to choose
 * its queries.
 */
namespace AlvoDex.Model.Enums
{
    public static class AppNames
    {
        public const string LOGO = "LOGO";
        public const string DORLEVEL = "DORLEVEL";
    }
}
