using FluentValidation;
using SystemManagement.Application.Features.StubElections.Commands;

namespace SystemManagement.Application.Validators.StubsElections;

public class AddUpdateStubsElectionsCommandValidator : AbstractValidator<AddUpdateStubsElectionsCommand>
{
    public AddUpdateStubsElectionsCommandValidator()
    {
        // The dates are picked into the dialog's own fields and copied in on save, so only the
        // name is bound to the command.
        RuleFor(f => f.ElectionName).NotEmpty().WithMessage("Election name is required.");
    }
}
