/*
 * Returns one value category by its id as a GetValueCategoriesResponse. The query record carries
 * that id. Its handler fetches through ValueCategoryByIdSpec, the same spec the add/update handler
 * uses to load an entity, but projected to the response type. A null lookup or any exception
 * becomes a failure Result with a fixed message.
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
    /// Gets a single system value category
    /// </summary>
    /// <param name="Id">The value category's db id</param>
    public record GetValueCategoryByIdQuery(int Id) 
        : IRequest<Result<GetValueCategoriesResponse>>;

    internal class GetValueCategoryByIdQueryHandler : IRequestHandler<GetValueCategoryByIdQuery, Result<GetValueCategoriesResponse>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetValueCategoryByIdQuery> _logger;

        public GetValueCategoryByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetValueCategoryByIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<GetValueCategoriesResponse>> Handle(GetValueCategoryByIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The generic call projects straight to the response type, so no entity is
                // returned to this handler.
                var valueCate = await _unitOfWork.Repository<SystemValueCategory>()
                                                 .WithSpecAsync<GetValueCategoriesResponse>(new ValueCategoryByIdSpec(request.Id));

                // A null lookup gives a failure Result, so callers never receive a success
                // carrying a null response.
                if (valueCate == null)
                {
                    return await Result<GetValueCategoriesResponse>.FailAsync("An error occurred getting the value category");
                }

                return await Result<GetValueCategoriesResponse>.SuccessAsync(valueCate);
            }
            catch (Exception ex)
            {
                // The exception is logged with the handler's name, and the returned message hides
                // its details.
                _logger.LogError(ex, "Failed GetValueCategoryByIdQueryHandler");
                return await Result<GetValueCategoriesResponse>.FailAsync("An error occured fetching system value category.");
            }
        }
    }
}
