using FluentValidation;
using SystemManagement.Application.Features.InternalUser.Commands;

namespace SystemManagement.Application.Validators.Authentication
{
    /// <summary>
    /// Validator for the LoginWithYubiKeyOtpCommand
    /// </summary>
    public class LoginWithYubiKeyOtpCommandValidator : AbstractValidator<LoginWithYubiKeyOtpCommand>
    {
        /// <summary>
        /// Lower bound of the accepted OTP length range; a shorter string fails with the length
        /// message.
        /// </summary>
        private const int _OTP_CHARACTERS = 12;
        /// <summary>
        /// Upper bound of the accepted OTP length range, so the check also limits the size of the
        /// input passed on.
        /// </summary>
        private const int _OTP_CHARACTERS_MAX = 250;
        /// <summary>
        /// The OTP must be non-empty and between 12 and 250 characters inclusive; a 12-character
        /// value passes, an 11-character one fails.
        /// </summary>
        public LoginWithYubiKeyOtpCommandValidator()
        {
            //User name is required
            RuleFor(f => f.UserName)
                .NotEmpty().WithMessage("An username is required.");
            //Password is required
            RuleFor(f => f.Password)
                .NotEmpty().WithMessage("An password is required.");
            //A one time password is required
            RuleFor(f => f.Otp)
                .NotEmpty().WithMessage("An one time password is required.")
                //When OTP length represents a valid Yubikey otp
                .Length(_OTP_CHARACTERS, _OTP_CHARACTERS_MAX).WithMessage("The length of the one time password not correct.");
        }
    }
}
