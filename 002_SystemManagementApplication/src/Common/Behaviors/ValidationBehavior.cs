/*
 * Runs before each MediatR handler whose response implements IResult. It validates the request
 * with its FluentValidation validator, if one exists, and on failure returns a failed result
 * holding the error messages instead of calling the handler.
 */
using FluentValidation;
using MediatR;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Common.Behaviors;
public class ValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
where TRequest : IRequest<TResponse>
        where TResponse : IResult
{
    private readonly IValidator<TRequest> _validator;

    /// <summary>
    /// The null default lets the container build this behavior for requests that have no validator
    /// registered.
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

            // A failed result of the request's own result type: TResponse itself when it is a
            // class (Result, Result<T>, PaginatedResult<T>), Result<T> for IResult<T>, else Result.
            var responseType = typeof(TResponse);
            var failType = !responseType.IsInterface ? responseType
                : responseType.IsGenericType ? typeof(Result<>).MakeGenericType(responseType.GetGenericArguments())
                : typeof(Result);
            // The chosen type needs a public parameterless constructor, and the cast requires it
            // to derive from Result.
            var failResult = (Result)Activator.CreateInstance(failType)!;
            failResult.Succeeded = false;
            failResult.Messages = errors;
            // The cast goes through IResult because C# has no direct cast from the class Result to
            // the type parameter TResponse.
            return (TResponse)(IResult)failResult;
        }

        return await next();
    }
}
