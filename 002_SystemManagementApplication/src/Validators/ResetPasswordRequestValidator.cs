/*
 * Requires a new password and a confirmation that matches it.
 */
using FluentValidation;
using SystemManagement.Application.Requests;

namespace SystemManagement.Application.Validators;

public class ResetPasswordRequestValidator : AbstractValidator<ResetPasswordRequest>
{
    public ResetPasswordRequestValidator()
    {
        RuleFor(f => f.NewPassword).NotEmpty().WithMessage("Enter your new password.");
        RuleFor(f => f.ConfirmPassword).NotEmpty().WithMessage("Confirm your new password.");
        // Runs separately from the NotEmpty rule above, so a blank confirmation beside a filled
        // new password yields both messages, while two blank values compare equal and give only
        // the NotEmpty messages.
        RuleFor(f => f.ConfirmPassword).Equal(model => model.NewPassword).WithMessage("Passwords must match.");
    }
}
