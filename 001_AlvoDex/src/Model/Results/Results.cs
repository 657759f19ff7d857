namespace AlvoDex.Model.Results
{
    public class Result : IResult
    {
        public Result(bool isSuccess, string message = "")
        {
            this.isSuccess = isSuccess;
            this.message = message;
        }

        public bool isSuccess { get; }
        public string message { get; }
    }

    public class SuccessResult : Result
    {
        public SuccessResult(string message = "") : base(true, message) { }
    }

    public class ErrorResult : Result
    {
        public ErrorResult(string message = "") : base(false, message) { }
    }

    public class DataResult<T> : Result, IDataResult<T>
    {
        public DataResult(T data, bool isSuccess, string message) : base(isSuccess, message)
        {
            Data = data;
        }

        public T Data { get; }
    }

    public class SuccessDataResult<T> : DataResult<T>
    {
        public SuccessDataResult(T data, string message = "") : base(data, true, message) { }
    }

    public class ErrorDataResult<T> : DataResult<T>
    {
        public ErrorDataResult(T data, string message = "") : base(data, false, message) { }
    }
}
