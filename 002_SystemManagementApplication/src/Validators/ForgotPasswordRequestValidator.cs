/*
 * Checks only that a forgot-password request carries an e-mail, so any non-blank text passes and
 * its format is not checked.
 */
using FluentValidation;
using SystemManagement.Application.Requests;

namespace SystemManagement.Application.Validators;

public class ForgotPasswordRequestValidator : AbstractValidator<ForgotPasswordRequest>
{
    public ForgotPasswordRequestValidator()
    {
        RuleFor(f => f.Email).NotEmpty().WithMessage("E-mail is required.");
    }
}
