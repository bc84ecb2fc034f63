/*
 * Carries a role's id and name, and its default and active flags.
 */
namespace SystemManagement.Application.Responses.Role;

public class GetAllRolesResponse
{
    public int Id { get; set; }
    public string Name { get; set; }
    public bool IsDefault { get; set; }
    public bool IsActive { get; set; }
}
