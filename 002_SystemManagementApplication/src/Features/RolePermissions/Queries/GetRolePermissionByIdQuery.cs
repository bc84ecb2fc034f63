/*
 * Fetches one role and permission link by its own id. The handler applies RolePermissionsByIdSpec
 * to the SystemRolePermission repository and projects the match into
 * GetRolePermissionByIdResponse. A missing row gives a not-found failure. Any exception is logged
 * and returned as a generic failure rather than thrown.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.RolePermissions;
using SystemManagement.Application.Specifications.RolePermission;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.RolePermissions.Queries;

public class GetRolePermissionByIdQuery : IRequest<Result<GetRolePermissionByIdResponse>>
{
    /// <summary>
    /// This is the id of the link row itself, not of a role or a permission.
    /// </summary>
    public int Id { get; set; }

    public GetRolePermissionByIdQuery(int id)
    {
        Id = id;
    }
}

internal class GetRolePermissionByIdQueryHandler : IRequestHandler<GetRolePermissionByIdQuery, Result<GetRolePermissionByIdResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetRolePermissionByIdQuery> _logger;

    public GetRolePermissionByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetRolePermissionByIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<GetRolePermissionByIdResponse>> Handle(GetRolePermissionByIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The projection happens in the repository call, so only response fields leave the
            // data layer.
            GetRolePermissionByIdResponse permission = await _unitOfWork.Repository<SystemRolePermission>()
                      .WithSpecAsync<GetRolePermissionByIdResponse>(new RolePermissionsByIdSpec(request.Id));

            // Null means no row matched the id. That case is reported as a failure with its own
            // message, separate from the exception path.
            if (permission == null)
            {
                return Result<GetRolePermissionByIdResponse>.Fail("Unable to find the roler permission.");
            }

            return Result<GetRolePermissionByIdResponse>.Success(permission);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GetRolePermissionQuery");
            // Errors here return the same generic role message that the role query uses.
            return Result<GetRolePermissionByIdResponse>.Fail("An error has occured fetching role");
        }
    }
}
