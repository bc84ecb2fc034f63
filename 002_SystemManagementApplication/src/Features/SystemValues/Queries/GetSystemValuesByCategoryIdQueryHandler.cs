/*
 * Returns the system values in one category through a MediatR query. The handler asks the generic
 * SystemValue repository for a list shaped as response objects, filtered by a specification built
 * from the category id, and wraps it in a Result. A null list or any exception becomes a failed
 * result instead of propagating, and exceptions are logged first.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.SystemValues;
using SystemManagement.Application.Specifications.SystemValues;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Application.Extensions;
using AutoMapper;

namespace SystemManagement.Application.Features.SystemValues.Queries;

public record GetSystemValuesByCategoryIdQuery(int CategoryId) : IRequest<Result<List<GetSystemValuesByCategoryIdResponse>>>;

internal class GetSystemValuesByCategoryIdQueryHandler(IUnitOfWork unitOfWork,
    ILogger<GetSystemValuesByCategoryIdQuery> logger) :
    IRequestHandler<GetSystemValuesByCategoryIdQuery, Result<List<GetSystemValuesByCategoryIdResponse>>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ILogger<GetSystemValuesByCategoryIdQuery> _logger = logger;

    public async Task<Result<List<GetSystemValuesByCategoryIdResponse>>> Handle(GetSystemValuesByCategoryIdQuery request,
        CancellationToken cancellationToken)
    {
        try
        {
            var systemValues = await _unitOfWork.Repository<SystemValue>().ListWithSpecAsync<GetSystemValuesByCategoryIdResponse>(new SystemValuesByCategoryIdSpec(request.CategoryId));
            // An empty list still counts as success; only a null result is reported as a failure.
            if (systemValues == null)
            {
                return await Result<List<GetSystemValuesByCategoryIdResponse>>.FailAsync("An error occurred getting the value categories for the system id.");
            }

            return await Result<List<GetSystemValuesByCategoryIdResponse>>.SuccessAsync(systemValues);
        }
        catch (Exception e)
        {
            // The exception detail goes only to the log, and the caller receives a generic failure
            // message.
            _logger.LogError(e, "Failed GetSystemValuesByCategoryIdQueryHandler");
            return await Result<List<GetSystemValuesByCategoryIdResponse>>.FailAsync("An error occured fetching system value categories.");
        }
    }
}
