/*
 * Validates the external user registration command in three separate rule sets, one per stage:
 * voter lookup details, login credentials and the confirmation code. Every rule sits in a named
 * rule set, so callers choose a stage by naming its set when validating. FluentValidation does not
 * run rule-set rules unless they are requested.
 */
using FluentValidation;
using SystemManagement.Application.Features.ExternalUser.Commands;

namespace SystemManagement.Application.Validators.Authentication
{
    public class RegisterExternalUserCommandValidator : AbstractValidator<RegisterExternalUserCommand>
    {
        public RegisterExternalUserCommandValidator()
        {
            RuleSet("VoterQuery", () =>
            {
                RuleFor(f => f.DateOfBirth).NotEmpty().WithMessage("Date of birth is required.");
                RuleFor(f => f.LastName).NotEmpty().WithMessage("Last Name is required.");
                RuleFor(f => f.Number).NotEmpty().WithMessage("Number is required");
                RuleFor(f => f.County).NotEmpty().WithMessage("County is required.");
                RuleFor(f => f.RecordType).NotEmpty().WithMessage("Record Type is required");
            });

            RuleSet("Credentials", () =>
            {
                RuleFor(f => f.Email).NotEmpty().WithMessage("Email address is required").EmailAddress().WithMessage("Email address is invalid.");
                RuleFor(f => f.Password).NotEmpty().WithMessage("Password is required");
                RuleFor(f => f.ConfirmPassword).NotEmpty().WithMessage("Confirm Password is required");
                // The match check runs only when both passwords are filled in. A blank field
                // therefore reports just its required message and not a mismatch as well.
                When(f => !string.IsNullOrWhiteSpace(f.Password) && !string.IsNullOrWhiteSpace(f.ConfirmPassword), () =>
                {
                    RuleFor(f => f.ConfirmPassword).Equal(f => f.Password).WithMessage("Passwords do not match");
                });
            });

            RuleSet("Confirmation", () =>
            {
                // Length(6, 6) requires exactly six characters; it does not check that they are
                // digits.
                RuleFor(f => f.ConfirmationCode).NotEmpty().WithMessage("Confirmation code is required").Length(6, 6).WithMessage("Please enter the 6 digit confirmation code");
            });
        }
    }
}
