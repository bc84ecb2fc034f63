/*
 * Requires a value category command to have internal and external names, a system and a value type
 * before it is added or updated.
 */
using FluentValidation;
using SystemManagement.Application.Features.ValueCategories.Commands;

namespace SystemManagement.Application.Validators.ValueCategory;

public class AddUpdateValueCategoryCommandValidator : AbstractValidator<AddUpdateValueCategoryCommand>
{
    public AddUpdateValueCategoryCommandValidator()
    {
        RuleFor(f => f.InternalName).NotEmpty().WithMessage("Internal category name is required.");
        RuleFor(f => f.ExternalName).NotEmpty().WithMessage("External category name is required.");
        RuleFor(f => f.SystemId).NotEmpty().WithMessage("System is required");
        // NotEmpty fails on null and on the property type's default value, such as 0, so an unset
        // id is rejected.
        RuleFor(f => f.ValueTypeId).NotEmpty().WithMessage("Value type is required");
    }
}
