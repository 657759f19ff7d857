/*
 * Keeps one shared UnityObjects application object and logs it into a firm. It picks application
 * credentials from the firm's version string and falls back to a plain login when the extended
 * login fails.
 */
using System;
using UnityObjects;
namespace AlvoDex.Helper
{
    public class Global
    {
        public static UnityObjects.UnityApplication UnityApp = new UnityObjects.UnityApplication();

        

        public static bool Login(int FirmNr, string version, string name, string password)
        {

            int firmVersion = 0;
            if (version.Length > 5)
            {
                // Skips the first character and parses the next five as an integer, e.g. "A273050"
                // gives 27305. Strings of length five or less leave 0. Non-digits in that range
                // make Convert throw.
                firmVersion = Convert.ToInt32(version.Substring(1, 5));
            }
            string applicationName = "";
            applicationName = "<APP_DLL>;<APP_ID>;<APP_KEY>";
            // A version number of 27300 or below, including the 0 left by short strings, selects
            // the legacy credential triple.
            if (firmVersion <= 27300)
                applicationName = "<LEGACY_APP_DLL>;<LEGACY_APP_ID>;<LEGACY_APP_KEY>";

            // An existing session is reused. LoginEx runs only when not logged in, and Login with
            // application number 0 is tried only if LoginEx also returns false.
            bool hasLoggedIn = UnityApp.LoggedIn;
            if (!hasLoggedIn)
                hasLoggedIn = UnityApp.LoginEx(name??"", password??"", FirmNr, applicationName);
            if (hasLoggedIn)
            {
                return hasLoggedIn;
            }
            return UnityApp.Login(name??"", password??"", FirmNr, 0);
        }
    }
}
