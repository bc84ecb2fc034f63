/*
 * Adds WithError, an alias for WithMessage that sets a rule's failure message and returns the same
 * builder so chaining can continue.
 */
using FluentValidation;

namespace SystemManagement.Application.Validators;

public static class ValidatorExtensions
{
    public static IRuleBuilderOptions<T, TProperty> WithError<T, TProperty>(
        this IRuleBuilderOptions<T, TProperty> rule, string message)
    {
        rule.WithMessage(message);
        return rule;
    }
}
