/*
 * Requires a setting add or update command to have an internal name, an external name and a
 * system; nothing else on the command is checked.
 */
using FluentValidation;
using SystemManagement.Application.Features.SystemSettings.Commands;

namespace SystemManagement.Application.Validators.SystemSetting;

public class AddUpdateSettingCommandValidator : AbstractValidator<AddUpdateSettingsCommand>
{
    public AddUpdateSettingCommandValidator()
    {
        RuleFor(f => f.InternalName).NotEmpty().WithMessage("Internal setting name is required.");
        RuleFor(f => f.ExternalName).NotEmpty().WithMessage("External setting name is required.");
        RuleFor(f => f.SystemId).NotEmpty().WithMessage("System is required");
    }
}
