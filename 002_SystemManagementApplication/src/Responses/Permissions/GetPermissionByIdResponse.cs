/*
 * Carries the id and optional name of one permission.
 */
namespace SystemManagement.Application.Responses.Permissions;

public class GetPermissionByIdResponse
{
    public int Id { get; set; }
    public string? Name { get; set; }
}
