/*
 * Looks up one system by its numeric id and returns it as a response wrapped in a result. The
 * handler builds a SystemByIdSpec from the request id. The repository applies that spec and
 * projects the match straight to the response type, so no mapper is needed here. A found row
 * becomes a success result. A missing row and a thrown exception both end as a failed result with
 * a fixed message; they differ only in what gets logged.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.System;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.System.Queries;

public record GetSystemByIdQuery(int SystemId) : IRequest<Result<GetAllSystemsResponse>>;

internal class GetSystemByIdQueryHandler(IUnitOfWork unitOfWork,
    ILogger<GetSystemByIdQuery> logger) :
    IRequestHandler<GetSystemByIdQuery, Result<GetAllSystemsResponse>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ILogger<GetSystemByIdQuery> _logger = logger;

    public async Task<Result<GetAllSystemsResponse>> Handle(GetSystemByIdQuery request,
        CancellationToken cancellationToken)
    {
        try
        {
            // WithSpecAsync<GetAllSystemsResponse> both filters and projects, so the value
            // returned is already a response object, or null.
            var system = await _unitOfWork.Repository<SystemManagement.Domain.Entities.System>().WithSpecAsync<GetAllSystemsResponse>(new SystemByIdSpec(request.SystemId));
            if (system == null)
            {
                // Not finding the id is logged as an error that includes the id. It is then
                // reported as a failure instead of a success carrying null.
                _logger.LogError($"Unable to find the system by the id. SystemId: {request.SystemId}");
                return await Result<GetAllSystemsResponse>.FailAsync("An error occured fetching system.");
            }

            return await Result<GetAllSystemsResponse>.SuccessAsync(system);
        }
        catch (Exception e)
        {
            // The exception is logged with its details and turned into a failed result, so the
            // caller never sees it thrown.
            _logger.LogError(e, "Failed GetSystemByIdQueryHandler");
            return await Result<GetAllSystemsResponse>.FailAsync("An error occured fetching the system.");
        }
    }
}
