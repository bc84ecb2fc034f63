/*
 * Rejects an add-or-update external setting command unless it carries both an internal and an
 * external setting name.
 */
using FluentValidation;
using SystemManagement.Application.Features.ExternalSettings.Commands;

namespace SystemManagement.Application.Validators.ExternalSetting;

public class AddUpdateExternalSettingsCommandValidator : AbstractValidator<AddUpdateExternalSettingsCommand>
{
    public AddUpdateExternalSettingsCommandValidator()
    {
        // NotEmpty also fails on text made only of spaces, not just on null or empty strings.
        RuleFor(f => f.InternalName).NotEmpty().WithMessage("Internal setting name is required.");
        RuleFor(f => f.ExternalName).NotEmpty().WithMessage("External setting name is required.");
    }
}
