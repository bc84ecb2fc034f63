/*
 * Rejects a permission add or update command whose name is null, empty or only whitespace; no
 * other field is checked.
 */
using FluentValidation;
using SystemManagement.Application.Features.Permissions.Commands;

namespace SystemManagement.Application.Validators.Permission;

public class AddUpdatePermissionCommandValidator : AbstractValidator<AddUpdatePermissionCommand>
{
    public AddUpdatePermissionCommandValidator()
    {
        RuleFor(f => f.Name).NotEmpty().WithMessage("Permission Name is required");
    }
}
