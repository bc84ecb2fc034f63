using FluentValidation;
using MediatR;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Common.Behaviors;
/// <summary>
/// Runs the request's FluentValidation validator before the handler. A failure returns a failed
/// Result, and the handler is not called.
/// </summary>
public class ValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
where TRequest : IRequest<TResponse>
        where TResponse : IResult
{
    private readonly IValidator<TRequest> _validator;

    /// <summary>
    /// The validator is optional because many requests have none registered. In that case the
    /// request passes straight through.
    /// </summary>
    public ValidationBehavior(IValidator<TRequest>? validator = default)
    {
        _validator = validator;
    }

    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        if (_validator == null)
        {
            return await next();
        }

        var result = await _validator.ValidateAsync(request, cancellationToken);

        if (!result.IsValid)
        {
            var errors = result.Errors.ConvertAll(validationFailure => validationFailure.ErrorMessage);

            var failResult = await Result.FailAsync(errors);
            // The cast through dynamic lets the non-generic Result become TResponse at runtime.
            // This only works when TResponse will accept it.
            return (dynamic)failResult;
        }

        return await next();
    }
}
