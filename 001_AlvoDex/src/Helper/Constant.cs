/*
 * Holds two string constants shared across the helpers.
 */
namespace AlvoDex.Helper
{
    public class Constant
    {
        public const string Key = "REPLACE_WITH_32_CHARACTER_KEY___";
        public const string NewTurkishLira = "YTL";
    }
}
