/*
 * Lists the permissions that belong to one system, identified by SystemId, as
 * GetPermissionsBySystemResponse items inside a Result. The handler runs a PermissionsBySystemSpec
 * against the SystemPermission repository and reports any exception as a logged failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SystemManagement.Application.Specifications.Permission;

namespace SystemManagement.Application.Features.Permissions.Queries;
/// <summary>
/// Positional record; SystemId is the only filter applied to the permission query.
/// </summary>
public record GetPermissionsBySystemQuery(int SystemId) : IRequest<Result<List<GetPermissionsBySystemResponse>>>;

internal class GetPermissionsBySystemQueryHandler : IRequestHandler<GetPermissionsBySystemQuery, Result<List<GetPermissionsBySystemResponse>>>
{
    private readonly ILogger<GetPermissionsBySystemQuery> _logger;
    private readonly IUnitOfWork _unitOfWork;

    public GetPermissionsBySystemQueryHandler(IUnitOfWork unitOfWork, ILogger<GetPermissionsBySystemQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<List<GetPermissionsBySystemResponse>>> Handle(GetPermissionsBySystemQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The inner await runs first, then the null-coalescing operator substitutes an empty
            // list. A successful Result therefore never carries null data: a system with no
            // permissions, or a null from the repository, gives success with zero items.
            return await Result<List<GetPermissionsBySystemResponse>>.SuccessAsync(await _unitOfWork.Repository<SystemPermission>()
                .ListWithSpecAsync<GetPermissionsBySystemResponse>(
                    new PermissionsBySystemSpec(request.SystemId)) ?? new List<GetPermissionsBySystemResponse>());
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed GetPermissionsBySystemQueryHandler");
            return await Result<List<GetPermissionsBySystemResponse>>.FailAsync("An error occured fetching roles.");
        }
    }
}
