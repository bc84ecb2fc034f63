/*
 * Requires a stubs voter alert command to carry both the ids and the display names of its
 * registrant and county, plus an alert trigger of at most 50 characters.
 */
using FluentValidation;
using SystemManagement.Application.Features.StubsVoterAlerts.Commands;

namespace SystemManagement.Application.Validators.StubsVoterAlerts;

public class AddUpdateStubsVoterAlertsCommandValidator : AbstractValidator<AddUpdateStubsVoterAlertsCommand>
{
    public AddUpdateStubsVoterAlertsCommandValidator()
    {
        // The ids use GreaterThan(0) rather than NotEmpty, so 0 and any negative id both fail with
        // the required message.
        RuleFor(f => f.RegistrantId).GreaterThan(0).WithMessage("Registrant id is required.");
        RuleFor(f => f.RegistrantLastFirstMiddle).NotEmpty().WithMessage("Registrant is required.");
        RuleFor(f => f.CountyId).GreaterThan(0).WithMessage("County id is required.");
        RuleFor(f => f.CountyExternalName).NotEmpty().WithMessage("County is required.");
        RuleFor(f => f.AlertTrigger).NotEmpty().WithMessage("Alert trigger is required.").MaximumLength(50)
            .WithMessage("Alert trigger cannot be more that 50 characters.");
    }
}
