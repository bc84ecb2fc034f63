/*
 * Carries one role-permission link with its id, role id and permission id.
 */
namespace SystemManagement.Application.Responses.RolePermissions;

public class GetRolePermissionResponse
{
    public int Id { get; set; }
    public int RoleId { get; set; }
    public int PermissionId { get; set; }
}
