namespace TalroVia.Models
{
    /// <summary>
    /// Service result envelope. DataJson carries the payload as JSON text, not as a typed object.
    /// </summary>
    public class Base64BitServiceResponse
    {
        /// <summary>
        /// Check whether result is correct or not
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Description of exception occurs
        /// </summary>
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Description of service error code occurs.
        /// </summary>
        public string ErrorCode { get; set; }

        public string DataJson { get; set; }

    }
}
