/*
 * Contract for recording one error message.
 */
namespace AlvoDex.Business.Abstract
{
    public interface ILoggerService
    {
        void ErrorLog(string errorMessage);
    }
}
