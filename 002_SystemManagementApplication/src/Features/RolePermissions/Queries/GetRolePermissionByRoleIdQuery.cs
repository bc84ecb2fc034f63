/*
 * Lists every permission link belonging to one role. The handler applies
 * RolePermissionsByRoleIdSpec to the SystemRolePermission repository and projects each row into
 * GetRolePermissionByRoleIdResponse. The list is returned inside a success result unless the
 * repository gives back null. Any exception is logged and returned as a failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.RolePermissions;
using SystemManagement.Application.Specifications.RolePermission;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.RolePermissions.Queries;

public class GetRolePermissionByRoleIdQuery : IRequest<Result<List<GetRolePermissionByRoleIdResponse>>>
{
    /// <summary>
    /// Despite its general name, this value is used as the role id in the spec below.
    /// </summary>
    public int Id { get; set; }

    public GetRolePermissionByRoleIdQuery(int id)
    {
        Id = id;
    }
}

internal class GetRolePermissionByRoleIdQueryHandler : IRequestHandler<GetRolePermissionByRoleIdQuery, Result<List<GetRolePermissionByRoleIdResponse>>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetRolePermissionByRoleIdQuery> _logger;

    public GetRolePermissionByRoleIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetRolePermissionByRoleIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<List<GetRolePermissionByRoleIdResponse>>> Handle(GetRolePermissionByRoleIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The variable holds the whole list of links, not a single permission.
            var permission = await _unitOfWork.Repository<SystemRolePermission>()
                      .ListWithSpecAsync<GetRolePermissionByRoleIdResponse>(new RolePermissionsByRoleIdSpec(request.Id));

            // Only a null list fails. An empty list, which is what a role with no permissions
            // yields, passes through as a success.
            if (permission == null)
            {
                return Result<List<GetRolePermissionByRoleIdResponse>>.Fail("Role permission was not found");
            }

            return Result<List<GetRolePermissionByRoleIdResponse>>.Success(permission);
        }
        catch (Exception ex)
        {
            // The log message and the error text match those of the single-link query, so only the
            // logger's category tells the two apart.
            _logger.LogError(ex, "GetRolePermissionQuery");
            return Result<List<GetRolePermissionByRoleIdResponse>>.Fail("An error has occured fetching role");
        }
    }
}
