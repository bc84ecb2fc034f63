/*
 * Requires a role add or update command to name the role and the system it belongs to.
 */
using FluentValidation;
using SystemManagement.Application.Features.Role.Commands;

namespace SystemManagement.Application.Validators.Role;

public class AddUpdateRoleCommandValidator : AbstractValidator<AddUpdateRoleCommand>
{
    public AddUpdateRoleCommandValidator()
    {
        RuleFor(f => f.Name).NotEmpty().WithMessage("Role name is required.");
        // NotEmpty also fails on the property type's default value, such as 0 or an empty Guid,
        // not just on null.
        RuleFor(f => f.SystemId).NotEmpty().WithMessage("System is required");
    }
}
