namespace SystemManagement.Shared.Wrapper;

/// <summary>
/// One page of a list, with the total number of matching rows.
/// </summary>
public class PaginatedResult<T> : Result
{
    public PaginatedResult()
    {
    }

    /// <summary>
    /// Not succeeded until Success sets it.
    /// </summary>
    public PaginatedResult(List<T> data)
    {
        Data = data;
    }

    public List<T> Data { get; set; } = new();
    public int CurrentPage { get; set; }
    public int PageSize { get; set; }
    public int TotalCount { get; set; }

    public static PaginatedResult<T> Success(List<T> data, int count = 0, int pageNumber = 1, int pageSize = 10)
        => new(data) { Succeeded = true, TotalCount = count, CurrentPage = pageNumber, PageSize = pageSize };
}
