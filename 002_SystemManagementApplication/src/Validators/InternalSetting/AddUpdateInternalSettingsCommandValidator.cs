/*
 * Rejects an add-or-update internal setting command unless it carries both an internal and an
 * external setting name.
 */
using FluentValidation;
using SystemManagement.Application.Features.InternalSettings.Commands;

namespace SystemManagement.Application.Validators.InternalSetting;

public class AddUpdateInternalSettingsCommandValidator : AbstractValidator<AddUpdateInternalSettingsCommand>
{
    public AddUpdateInternalSettingsCommandValidator()
    {
        // NotEmpty also fails on text made only of spaces, not just on null or empty strings.
        RuleFor(f => f.InternalName).NotEmpty().WithMessage("Internal setting name is required.");
        RuleFor(f => f.ExternalName).NotEmpty().WithMessage("External setting name is required.");
    }
}
