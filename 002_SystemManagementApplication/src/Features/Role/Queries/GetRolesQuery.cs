/*
 * Returns every role that RolesAllSpec selects, projected into GetAllRolesResponse and wrapped in
 * a success result. The query has no parameters, so it carries no data of its own. Any exception
 * during the read is logged and reported as a failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Role;
using SystemManagement.Application.Specifications.Role;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Role.Queries;

/// <summary>
/// An empty request type: it exists only so that MediatR can route it to the handler below.
/// </summary>
public class GetAllRolesQuery : IRequest<Result<List<GetAllRolesResponse>>>
{
}

internal class GetAllRolesQueryHandler : IRequestHandler<GetAllRolesQuery, Result<List<GetAllRolesResponse>>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetAllRolesQuery> _logger;

    public GetAllRolesQueryHandler(IUnitOfWork unitOfWork, ILogger<GetAllRolesQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<List<GetAllRolesResponse>>> Handle(GetAllRolesQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // No filtering or paging happens here; what comes back depends entirely on
            // RolesAllSpec.
            return await Result<List<GetAllRolesResponse>>.SuccessAsync(await _unitOfWork.Repository<SystemRole>().ListWithSpecAsync<GetAllRolesResponse>(new RolesAllSpec()));
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Failed GetAllRolesQueryHandler");
            return await Result<List<GetAllRolesResponse>>.FailAsync("An error occured fetching roles.");
        }
    }
}
