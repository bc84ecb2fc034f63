/*
 * Answers a MediatR request for the permission rows of one role. The handler builds
 * RolePermissionsByRoleIdSpec from the role id and lists SystemRolePermission rows through the
 * unit of work's repository, projected to GetRolePermissionResponse. It wraps that list in a
 * success Result. Any exception is logged and turned into a failure Result instead of reaching the
 * caller.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.RolePermissions;
using SystemManagement.Application.Specifications.Role;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Role.Queries;

/// <summary>
/// RoleId is passed to RolePermissionsByRoleIdSpec, and the handler returns the projected
/// permission rows.
/// </summary>
public record GetRolePermissionsQuery(int RoleId) : IRequest<Result<List<GetRolePermissionResponse>>>;

internal class GetRolePermissionsQueryHandler : IRequestHandler<GetRolePermissionsQuery, Result<List<GetRolePermissionResponse>>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetRolePermissionsQuery> _logger;

    public GetRolePermissionsQueryHandler(IUnitOfWork unitOfWork, ILogger<GetRolePermissionsQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<List<GetRolePermissionResponse>>> Handle(GetRolePermissionsQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // No check is made on the returned list, so whatever the spec yields, including no
            // rows, is reported as success.
            return await Result<List<GetRolePermissionResponse>>.SuccessAsync(await _unitOfWork.Repository<SystemRolePermission>().ListWithSpecAsync<GetRolePermissionResponse>(new RolePermissionsByRoleIdSpec(request.RoleId)));
        }
        catch (Exception exception)
        {
            // The exception details go only to the log, because the failure Result carries just a
            // fixed message.
            _logger.LogError(exception, "Failed GetRolePermissionsQueryHandler");
            return await Result<List<GetRolePermissionResponse>>.FailAsync("An error occured fetching user roles.");
        }
    }
}
