/*
 * Adds a typed Data payload to the success flag and message of IResult.
 */
namespace AlvoDex.Model.Results
{
    public interface IDataResult<T>:IResult
    {
        T Data { get; }
    }
}
