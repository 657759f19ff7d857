/*
 * Sort direction, where ASC is 0 and DESC is 1.
 */
namespace TalroVia.Helpers
{
    public enum SortParamType
    {
        ASC,
        DESC
    }
}
