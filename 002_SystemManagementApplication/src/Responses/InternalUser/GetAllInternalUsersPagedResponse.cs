namespace SystemManagement.Application.Responses.InternalUser;

/// <summary>
/// One row of the paged user list.
/// </summary>
public class GetAllInternalUsersPagedResponse
{
    public int Id { get; set; }
    public string Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public bool IsMfaEnabled { get; set; }
    public bool IsAccountDisabled { get; set; }
    public bool IsPasswordExpired { get; set; }
}
