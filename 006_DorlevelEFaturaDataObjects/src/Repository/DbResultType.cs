/*
 * Two outcomes: Success, which is the default zero value, and Error (1).
 */
namespace Dorlevel.EFatura.DataObjects.Repository
{
    public enum DbResultType
    {
        Success,
        
        Error,
    }
}
