using FluentValidation;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Requests.Authentication;

namespace SystemManagement.Application.Validators.Authentication
{
    /// <summary>
    /// Validator for the ChangeInternalUserPasswordCommand object
    /// </summary>
    public class ChangeInternalUserPasswordCommandValidator : AbstractValidator<ChangeInternalUserPasswordCommand>
    {
        /// <summary>
        /// SetValidator skips a null request without error, so the nested rules run only when the
        /// request object is present.
        /// </summary>
        public ChangeInternalUserPasswordCommandValidator()
        {
            //The change password object must be validated using the ChangePasswordRequestValidator defined below
            RuleFor(f => f.request)
                .SetValidator(new ChangePasswordRequestValidator());
        }
    }

    /// <summary>
    /// Validator for the ChangePasswordRequest
    /// </summary>
    public class ChangePasswordRequestValidator : AbstractValidator<ChangePasswordRequest>
    {
        public ChangePasswordRequestValidator()
        {
            //Current password is required
            RuleFor(f => f.CurrentPassword)
                .NotEmpty().WithMessage("Current password is required");
            //New password is required
            RuleFor(f => f.NewPassword)
                .NotEmpty().WithMessage("New password is required.");
            //The new password confirmation is required
            RuleFor(f => f.ConfirmPassword)
                .NotEmpty().WithMessage("Confirm password is required.");
            // The match and strength rules run only once both fields are filled, so an empty
            // password reports just "required" instead of a pile of strength messages as well.
            When(f=> !string.IsNullOrEmpty(f.ConfirmPassword) && !string.IsNullOrEmpty(f.NewPassword), () =>
            {
                //New password must equal password confirmation
                RuleFor(f => f.NewPassword)
                    .Equal(f => f.ConfirmPassword).WithMessage("Password does not match confirm password");
                //The length of a password must be between 8 and 256 characters
                RuleFor(p => p.NewPassword)
                    .MinimumLength(8).WithMessage("Your password length must be at least 8 in length.")
                    .MaximumLength(256).WithMessage("Your password length must not exceed 256 in length.")
                    //Password must contain(must)
                    //At least one upper case letter
                    .Matches("[A-Z]+").WithMessage("Your password must contain at least one uppercase letter.")
                    //At least one lower case letter
                    .Matches("[a-z]+").WithMessage("Your password must contain at least one lowercase letter.")
                    //At least one number
                    .Matches("[0-9]+").WithMessage("Your password must contain at least one number.");
            });
        }
    }
}
