using FluentValidation;
using SystemManagement.Application.Features.InternalUser.Commands;

namespace SystemManagement.Application.Validators.InternalUser
{
    /// <summary>
    /// Validator for the AddInternalUserCommand object
    /// </summary>
    public class AddInternalUserCommandValidator :AbstractValidator<AddInternalUserCommand>
    {
        /// <summary>
        /// EmailAddress only runs a loose format check, so uniqueness of the email and existence of
        /// the organization are left to the handler; NotEmpty on OrganizationId rejects its default
        /// value.
        /// </summary>
        public AddInternalUserCommandValidator()
        {
            //First Name is required
            RuleFor(f => f.FirstName)
                .NotEmpty().WithMessage("First Name is required.");
            //Last Name is required
            RuleFor(f => f.LastName)
                .NotEmpty().WithMessage("Last Name is required.");
            //Email must be a valid email
            RuleFor(f => f.Email)
                .NotEmpty().WithMessage("Email is required.")
                .EmailAddress().WithMessage("A valid email is required");
            //A organization must be supplied for new user registration
            RuleFor(f=>f.OrganizationId)
                .NotEmpty().WithMessage("Organization is required.");
        }
    }
}
