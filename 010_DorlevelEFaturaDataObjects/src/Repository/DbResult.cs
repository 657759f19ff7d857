/*
 * Pairs a message text with a DbResultType value and has no behavior of its own.
 */
namespace Dorlevel.EFatura.DataObjects.Repository
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DbResult
    {
        public string Message { get; set; }
        public DbResultType ResultType { get; set; }
    }
}
