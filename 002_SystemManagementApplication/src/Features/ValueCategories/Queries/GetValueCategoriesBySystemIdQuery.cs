/*
 * Returns every value category of one system as response objects. The query record carries only
 * the system id. Its handler asks the SystemValueCategory repository for a list filtered by
 * ValueCategoryBySystemIdSpec and projected to GetValueCategoriesResponse. It wraps the list in a
 * success Result, or returns a failure Result on a null list or an exception.
 */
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
    /// Gets a list of system value categories of a single system.
    /// </summary>
    /// <param name="SystemId">The system's db id.</param>
    public record GetValueCategoriesBySystemIdQuery(int SystemId) 
        : IRequest<Result<List<GetValueCategoriesResponse>>>;

    internal class GetValueCategoriesBySystemIdQueryHandler : IRequestHandler<GetValueCategoriesBySystemIdQuery, Result<List<GetValueCategoriesResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetValueCategoriesBySystemIdQuery> _logger;

        public GetValueCategoriesBySystemIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetValueCategoriesBySystemIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<List<GetValueCategoriesResponse>>> Handle(GetValueCategoriesBySystemIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The generic argument makes the repository return response objects directly
                // rather than entities.
                var valueCates = await _unitOfWork.Repository<SystemValueCategory>()
                                                  .ListWithSpecAsync<GetValueCategoriesResponse>(new ValueCategoryBySystemIdSpec(request.SystemId));

                // Only null counts as failure here, so a system with no categories still yields
                // success with an empty list.
                if (valueCates == null)
                {
                    return await Result<List<GetValueCategoriesResponse>>.FailAsync("An error occurred getting the value categories for the system id.");
                }

                return await Result<List<GetValueCategoriesResponse>>.SuccessAsync(valueCates);
            }
            catch (Exception ex)
            {
                // Exception details go to the log only; the caller sees a fixed message.
                _logger.LogError(ex, "Failed GetValueCategoriesBySystemIdQueryHandler");
                return await Result<List<GetValueCategoriesResponse>>.FailAsync("An error occured fetching system value categories.");
            }
        }
    }
}
