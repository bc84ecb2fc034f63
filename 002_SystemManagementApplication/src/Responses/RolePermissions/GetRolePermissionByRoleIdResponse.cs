/*
 * Carries one role-permission link: its own id, role id and permission id.
 */
namespace SystemManagement.Application.Responses.RolePermissions;

public class GetRolePermissionByRoleIdResponse
{
    public int Id { get; set; }
    public int RoleId { get; set; }
    public int PermissionId { get; set; }
}
