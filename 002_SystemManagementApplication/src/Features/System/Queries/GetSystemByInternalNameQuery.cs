/*
 * Finds one system by its internal name and returns it as a response wrapped in a result. The
 * handler passes the request's name to SystemByInternalNameSpec, and the repository filters and
 * projects directly to the response type. A null match is logged with the name and returned as a
 * failure. Any exception during the lookup is caught, logged and also returned as a failure.
 * Callers therefore always get a Result and must check its success flag, not catch exceptions.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.System;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;


namespace SystemManagement.Application.Features.System.Queries;

public record GetSystemByInternalNameQuery(string InternalName) : IRequest<Result<GetAllSystemsResponse>>;

internal class GetSystemByInternalNameQueryHandler(IUnitOfWork unitOfWork,
    ILogger<GetSystemByInternalNameQuery> logger) :
    IRequestHandler<GetSystemByInternalNameQuery, Result<GetAllSystemsResponse>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ILogger<GetSystemByInternalNameQuery> _logger = logger;

    public async Task<Result<GetAllSystemsResponse>> Handle(GetSystemByInternalNameQuery request,
        CancellationToken cancellationToken)
    {
        try
        {
            // The spec does the matching on the name exactly as given in the request. The generic
            // call projects the row into GetAllSystemsResponse without a separate mapping step.
            var system = await _unitOfWork.Repository<SystemManagement.Domain.Entities.System>().WithSpecAsync<GetAllSystemsResponse>(new SystemByInternalNameSpec(request.InternalName));
            if (system == null)
            {
                // The log line records the internal name that was searched for, to help trace
                // which lookup came back empty.
                _logger.LogError($"Unable to find the system by the id. Internal Name: {request.InternalName}");
                return await Result<GetAllSystemsResponse>.FailAsync("An error occured fetching system.");
            }

            return await Result<GetAllSystemsResponse>.SuccessAsync(system);
        }
        catch (Exception e)
        {
            // Both failure paths return a fixed user-facing message, so the logged exception is
            // the only place the cause is kept.
            _logger.LogError(e, "Failed GetSystemByInternalNameQueryHandler");
            return await Result<GetAllSystemsResponse>.FailAsync("An error occured fetching the system.");
        }
    }
}
