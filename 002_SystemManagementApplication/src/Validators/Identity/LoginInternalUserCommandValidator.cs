using FluentValidation;
using SystemManagement.Application.Features.InternalUser.Commands;

namespace SystemManagement.Application.Validators.Identity
{
    /// <summary>
    /// Validator for the LoginInternalUserCommand object
    /// </summary>
    public class LoginInternalUserCommandValidator:AbstractValidator<LoginInternalUserCommand>
    {
        /// <summary>
        /// The username is checked as an email, so a sign-in with a plain account name fails here
        /// before any credential lookup; the password gets no strength rules, only presence.
        /// </summary>
        public LoginInternalUserCommandValidator()
        {
            //Username must be a valid email address
            RuleFor(f => f.Username)
                .NotEmpty().WithMessage("Email is required")
                .EmailAddress().WithMessage("Email address is invalid.");
            //Password is required
            RuleFor(f => f.Password)
                .NotEmpty().WithMessage("Password is required");
        }
    }
}
