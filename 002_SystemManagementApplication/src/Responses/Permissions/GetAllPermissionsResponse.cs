/*
 * Carries one permission's id and optional name for a full listing.
 */
namespace SystemManagement.Application.Responses.Permissions;

public class GetAllPermissionsResponse
{
    public int Id { get; set; }
    public string? Name { get; set; }
}
