/*
 * Requires first name, last name and county on a stubs registrant command and caps its text fields
 * at 50 characters, with the zip code capped at 10. The middle name and address fields are
 * optional and are only length-checked.
 */
using FluentValidation;
using SystemManagement.Application.Features.StubsRegistrants.Commands;

namespace SystemManagement.Application.Validators.StubsRegistrants;

public class AddUpdateStubsRegistrantsCommandValidator : AbstractValidator<AddUpdateStubsRegistrantsCommand>
{
    public AddUpdateStubsRegistrantsCommandValidator()
    {
        // An empty first name fails NotEmpty but passes MaximumLength, since its length is 0, so
        // only the required message appears.
        RuleFor(f => f.FirstName).NotEmpty().WithMessage("First name is required.").MaximumLength(50)
            .WithMessage("First name cannot be more that 50 characters.");
        // With no NotEmpty here, and MaximumLength passing null, the middle name and the address,
        // city and state fields below may be left out.
        RuleFor(f => f.MiddleName).MaximumLength(50).WithMessage("Middle name cannot be more that 50 characters.");
        RuleFor(f => f.LastName).NotEmpty().WithMessage("Last name is required.").MaximumLength(50)
            .WithMessage("Last name cannot be more that 50 characters.");
        RuleFor(f => f.County).NotEmpty().WithMessage("County is required.").MaximumLength(50)
            .WithMessage("County cannot be more that 50 characters.");
        RuleFor(f => f.AddressLine1).MaximumLength(50).WithMessage("Address line 1 cannot be more that 50 characters.");
        RuleFor(f => f.AddressLine2).MaximumLength(50).WithMessage("Address line 2 cannot be more that 50 characters.");
        RuleFor(f => f.City).MaximumLength(50).WithMessage("City cannot be more that 50 characters.");
        RuleFor(f => f.State).MaximumLength(50).WithMessage("State cannot be more that 50 characters.");
        // A ten-character value such as 12345-6789 passes, and eleven characters fail.
        RuleFor(f => f.ZipCode).MaximumLength(10).WithMessage("Zip code cannot be more that 10 characters.");
    }
}
