using FluentValidation;
using SystemManagement.Application.Features.InternalUser.Commands;

namespace SystemManagement.Application.Validators.InternalUser
{
    /// <summary>
    /// Validator for the UpdateInternalUserCommand object
    /// </summary>
    public class UpdateInternalUserCommandValidator : AbstractValidator<UpdateInternalUserCommand>
    {
        /// <summary>
        /// Unlike the add validator, email and organization are not checked here, so an update can
        /// carry them empty without failing validation.
        /// </summary>
        public UpdateInternalUserCommandValidator()
        {
            //First Name is required
            RuleFor(f => f.FirstName)
                .NotEmpty().WithMessage("First Name is required.");
            //Last Name is required
            RuleFor(f => f.LastName)
                .NotEmpty().WithMessage("Last Name is required.");
        }
    }
}
