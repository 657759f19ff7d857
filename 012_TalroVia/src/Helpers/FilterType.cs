/*
 * Filter comparison kinds: eq, noteq, gt, lt and isnull, numbered 0 to 4.
 */
namespace TalroVia.Helpers
{
    public enum FilterType
    {
        eq,
        noteq,
        gt,
        lt,
        isnull
    }
}
