/*
 * Carries one role-permission link: its own id, a role id and a permission id.
 */
namespace SystemManagement.Application.Responses.RolePermissions;

public class GetRolePermissionByIdResponse
{
    public int Id { get; set; }
    public int RoleId { get; set; }
    public int PermissionId { get; set; }
}
