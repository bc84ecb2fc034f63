/*
 * Fetches one system value category by its internal name instead of its id. The handler builds
 * ValueCategoryByInternalNameSpec from the query's name and projects the match into
 * GetValueCategoriesResponse. A null result is a failure Result, and exceptions are logged and
 * become a failure with a fixed message. Apart from the spec and the log text, it works just like
 * the by-id query.
 */
using Ardalis.Specification;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.ValueCategories;
using SystemManagement.Application.Specifications.ValueCategory;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ValueCategories.Queries
{
    /// <summary>
    /// Gets a single system value category.
    /// </summary>
    /// <param name="name">The category's internal name</param>
    public record GetValueCategoryByInternalNameQuery(string name) 
        : IRequest<Result<GetValueCategoriesResponse>>;

    internal class GetValueCategoryByInternalNameQueryHandler : IRequestHandler<GetValueCategoryByInternalNameQuery, Result<GetValueCategoriesResponse>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetValueCategoryByInternalNameQuery> _logger;

        public GetValueCategoryByInternalNameQueryHandler(IUnitOfWork unitOfWork, ILogger<GetValueCategoryByInternalNameQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<GetValueCategoriesResponse>> Handle(GetValueCategoryByInternalNameQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The name is handed to the spec unchanged; this handler does no trimming or case
                // folding.
                var valueCate = await _unitOfWork.Repository<SystemValueCategory>()
                                                 .WithSpecAsync<GetValueCategoriesResponse>(new ValueCategoryByInternalNameSpec(request.name));

                // A null result is reported as a failure, and its message matches the by-id
                // handler's.
                if (valueCate == null)
                {
                    return await Result<GetValueCategoriesResponse>.FailAsync("An error occurred getting the value category");
                }

                return await Result<GetValueCategoriesResponse>.SuccessAsync(valueCate);
            }
            catch (Exception ex)
            {
                // The exception goes to the log, while the caller gets only the generic failure
                // text.
                _logger.LogError(ex, "Failed GetValueCategoryByInternalNameQueryHandler");
                return await Result<GetValueCategoriesResponse>.FailAsync("An error occured fetching system value category.");
            }
        }
    }
}
