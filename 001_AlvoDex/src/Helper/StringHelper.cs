/*
 * Turns any object into its ToString text, mapping null to an empty string.
 */
namespace AlvoDex.Helper
{
    public static class StringHelper
    {
        public static string ToNullableString(this object val)
        {
            if (val == null)
            {
                return string.Empty;
            }
            return val.ToString();
        }
    }
}
