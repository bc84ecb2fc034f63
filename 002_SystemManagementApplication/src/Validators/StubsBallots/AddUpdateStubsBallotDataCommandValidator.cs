/*
 * Requires every field of a stubs ballot data command: registrant, election, a positive ballot id,
 * status and status reason.
 */
using FluentValidation;
using SystemManagement.Application.Features.StubsBallotData.Commands;

namespace SystemManagement.Application.Validators.StubsBallots;

public class AddUpdateStubsBallotDataCommandValidator : AbstractValidator<AddUpdateStubsBallotDataCommand>
{
    public AddUpdateStubsBallotDataCommandValidator()
    {
        RuleFor(f => f.RegistrantId).NotEmpty().WithMessage("A registrant is required.");
        RuleFor(f => f.ElectionId).NotEmpty().WithMessage("An election is required.");
        // Under FluentValidation's default cascade mode both checks run, so a DataId of 0 reports
        // both messages, while -3 passes NotEmpty and fails only GreaterThan(0).
        RuleFor(f => f.DataId).NotEmpty().WithMessage("A ballot id is required.").GreaterThan(0)
            .WithMessage("A ballot id greater than 0 is required.");
        RuleFor(f => f.Status).NotEmpty().WithMessage("A status is required.");
        RuleFor(f => f.StatusReason).NotEmpty().WithMessage("A status reason is required.");
    }
}
