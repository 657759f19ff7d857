/*
 * An exception that carries a numeric Code beside the message, such as the 101 and 500 codes
 * OAuthItem raises; the one-argument constructor keeps the default message.
 */
namespace TalroVia.Models
{
    public class NtMblException : Exception
    {
        public NtMblException(int code)
        {
            Code = code;
        }
        public NtMblException(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public NtMblException(int code, string message, Exception innerException)
            : base(message, innerException)
        {
            Code = code;
        }

        public int Code { get; set; }
    }
}
