/*
 * Declares an empty command class that has only a parameterless constructor.
 */
namespace SystemManagement.Application.Features.System.Commands;


public class AddSystemRoleCommand
{
    public AddSystemRoleCommand()
    {
    }

}
