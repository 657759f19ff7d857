/*
 * Plain data class with a success flag, an error code and message, and an untyped result object.
 */
namespace BriraRia
{
    public class FaturaVadeResult
    {
        public bool fIsSuccess{ get; set; }
        public int fErrorCode { get; set; }
        public string fErrorMessage { get; set; }

        public object fResultObject { get; set; }
    }
}
