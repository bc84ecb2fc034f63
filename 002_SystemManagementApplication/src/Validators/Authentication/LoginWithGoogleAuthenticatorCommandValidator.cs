/*
 * Rejects a Google Authenticator login command unless its user name, password and authenticator
 * code are all non-empty, and each failing field reports its own message.
 */
using FluentValidation;
using SystemManagement.Application.Features.InternalUser.Commands;

namespace SystemManagement.Application.Validators.Authentication
{
    /// <summary>
    /// Validator for the LoginWithGoogleAuthenticatorCommand
    /// </summary>
    public class LoginWithGoogleAuthenticatorCommandValidator : AbstractValidator<LoginWithGoogleAuthenticatorCommand>
    {
        public LoginWithGoogleAuthenticatorCommandValidator()
        {
            RuleFor(f=>f.UserName)
                .NotEmpty().WithMessage("An username is required.");
            RuleFor(f=>f.Password)
                .NotEmpty().WithMessage("An password is required.");
            // Only the presence of the code is checked here, so its length and characters pass
            // through unchecked.
            RuleFor(f=>f.GoogleCode)
                .NotEmpty().WithMessage("The code provided by the google authenticator is required.");
        }
    }
}
