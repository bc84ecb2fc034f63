namespace SystemManagement.Shared.Wrapper;

/// <summary>
/// Outcome of a request: whether it succeeded, and any messages for the user.
/// </summary>
public interface IResult
{
    bool Succeeded { get; }
    List<string> Messages { get; }
}

public interface IResult<T> : IResult
{
    T Data { get; }
}
