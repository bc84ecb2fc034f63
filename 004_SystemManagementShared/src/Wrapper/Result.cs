namespace SystemManagement.Shared.Wrapper;

/// <summary>
/// Result without data. Public setters and the parameterless constructor let it round-trip through
/// JSON.
/// </summary>
public class Result : IResult
{
    public bool Succeeded { get; set; }
    public List<string> Messages { get; set; } = new();

    public static IResult Fail(string message) => new Result { Messages = new() { message } };

    public static Task<IResult> FailAsync(string message) => Task.FromResult(Fail(message));

    public static IResult Success() => new Result { Succeeded = true };

    public static Task<IResult> SuccessAsync() => Task.FromResult(Success());

    public static Task<IResult> SuccessAsync(string message) => Task.FromResult<IResult>(new Result { Succeeded = true, Messages = new() { message } });
}

/// <summary>
/// Result carrying data. SuccessAsync(string) stays on the base class only: declared here beside
/// SuccessAsync(T), a call with a target-typed new() would be ambiguous.
/// </summary>
public class Result<T> : Result, IResult<T>
{
    public T Data { get; set; } = default!;

    public new static Result<T> Fail(string message) => new() { Messages = new() { message } };

    public new static Task<Result<T>> FailAsync(string message) => Task.FromResult(Fail(message));

    public static Result<T> Success(T data) => new() { Succeeded = true, Data = data };

    public static Task<Result<T>> SuccessAsync(T data) => Task.FromResult(Success(data));
}
