using FluentValidation;
using SystemManagement.Application.Features.MenuItems.Commands;

namespace SystemManagement.Application.Validators.MenuItem
{
    /// <summary>
    /// Validator for the AddupdateMenuItemCommand object
    /// </summary>
    public class AddUpdateMenuItemCommandValidator : AbstractValidator<AddUpdateMenuItemCommand>
    {
        /// <summary>
        /// Only checks shape, not existence: a PermissionId above zero still has to match a stored
        /// permission, and zero or a negative id is rejected as "not selected".
        /// </summary>
        public AddUpdateMenuItemCommandValidator()
        {
            //Internal name is required
            RuleFor(f => f.InternalName)
                .NotEmpty().WithMessage("Internal name is required.");
            //External name is required
            RuleFor(f => f.ExternalName)
                .NotEmpty().WithMessage("External name is required");
            //The length of the tool tip must not exceed 50 characters
            RuleFor(f => f.ToolTip)
                .MaximumLength(50).WithMessage("The tool tip is too long. Only 50 characters are allowed.");
            //The permission must be one selected from the database
            RuleFor(f => f.PermissionId)
                .GreaterThan(0).WithMessage("Select the desired permission.");
        }
    }
}
