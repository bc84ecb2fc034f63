/*
 * Resolves which permissions an internal user holds within one system by walking from the account
 * to its roles, from the roles to role-permission links, and from those links to permission
 * records filtered by system. Each step feeds the ids it collects into the next repository query
 * through the shared unit of work. A missing account or an absence of role-permission links ends
 * the request with a failure result. Any exception is logged and turned into a generic failure
 * instead of propagating.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Specifications.Permission;
using SystemManagement.Application.Specifications.RolePermission;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.Permissions.Queries;
/// <summary>
/// SystemId only narrows the final permission lookup; the user and role lookups ignore it.
/// </summary>
public record GetPermissionsByInternalUserIdQuery(int UserId, int SystemId) : IRequest<Result<List<GetPermissionByIdResponse>>>;

internal class GetPermissionsByInternalUserIdQueryHandler : IRequestHandler<GetPermissionsByInternalUserIdQuery, Result<List<GetPermissionByIdResponse>>>
{
    private readonly ILogger<GetPermissionsByInternalUserIdQuery> _logger;
    private readonly IUnitOfWork _unitOfWork;

    public GetPermissionsByInternalUserIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetPermissionsByInternalUserIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<List<GetPermissionByIdResponse>>> Handle(GetPermissionsByInternalUserIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // Roles must be loaded with the account, because the role ids read below come from
            // this navigation collection.
            var internalUser = await _unitOfWork.Repository<InternalAccount>()
                .WithSpecAsync(
                    new InternalUserByIdSpec(request.UserId, includeRoles: true));

            if (internalUser is null)
            {
                return await Result<List<GetPermissionByIdResponse>>.FailAsync("Unable to find the user");
            }

            // An account with no roles yields an empty id list, which normally leads to the "No
            // permissions found" failure below.
            var systemRoleIds = internalUser.InternalAccountRoles
                .Select(r => r.FkInternalAccountRoleSystemRoleId)
                .ToList();

            var rolePermissions = await _unitOfWork.Repository<SystemRolePermission>().ListWithSpecAsync(
               new RolePermissionByRoleIdsSpec(systemRoleIds), cancellationToken);

            // Links may exist only for permissions in other systems; that case passes here and
            // ends as a successful empty list.
            if (rolePermissions is null || rolePermissions.Count <= 0)
            {
                return await Result<List<GetPermissionByIdResponse>>.FailAsync("No permissions found for the user");
            }

            var systemPermissionIds = rolePermissions.Select(p => p.FkSystemRolePermissionSystemPermissionId).ToList();
            var systemPermissions = await _unitOfWork.Repository<SystemPermission>().ListWithSpecAsync(
               new PermissionsByIdsSystemIdSpec(systemPermissionIds, request.SystemId), cancellationToken);

            var mappedResult = new List<GetPermissionByIdResponse>();
            // A null permission query result is treated as "none found" and returns an empty list
            // rather than a failure.
            if (systemPermissions is not null)
            {
                mappedResult = systemPermissions.Select(x => new GetPermissionByIdResponse
                {
                    Id = x.SystemPermissionId,
                    Name = x.PermissionName
                })
                .ToList();
            }

            return Result<List<GetPermissionByIdResponse>>.Success(mappedResult);
        }
        catch (Exception e)
        {
            // The query type's name serves as the log message, so the exception carries the
            // detail.
            _logger.LogError(e, nameof(GetPermissionsByInternalUserIdQuery));
            return Result<List<GetPermissionByIdResponse>>.Fail("An error has occured fetching permissions");
        }
    }
}
