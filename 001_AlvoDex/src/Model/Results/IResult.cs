/*
 * A minimal outcome contract: a success flag and a message, both read-only.
 */
namespace AlvoDex.Model.Results
{
    public interface IResult
    {
        bool isSuccess { get; }
        string message { get; }
    }
}
