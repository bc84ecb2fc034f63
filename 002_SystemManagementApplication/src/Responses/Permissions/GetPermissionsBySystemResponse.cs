/*
 * Carries the id and optional name of one permission within a system.
 */
namespace SystemManagement.Application.Responses.Permissions;

public class GetPermissionsBySystemResponse
{
    public int Id { get; set; }
    public string? Name { get; set; }
}
