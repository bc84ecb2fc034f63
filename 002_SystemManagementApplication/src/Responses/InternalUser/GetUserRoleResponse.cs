/*
 * Ties one user-role assignment id to a role, its system and name.
 */
namespace SystemManagement.Application.Responses.InternalUser;

public class GetUserRoleResponse
{
    public int UserRoleId { get; set; }
    public int RoleId { get; set; }
    public int SystemId { get; set; }
    public string Name { get; set; }
}
