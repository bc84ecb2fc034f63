/*
 * Works out which of four page actions (create, disable, edit, view) a user may perform on a named
 * page of a system. The handler looks the page up in the configured PagePermissionMapping to get a
 * permission prefix and checks that the system and user exist. It then intersects the system's
 * permissions under that prefix with the permissions granted to the user's roles. Each lookup that
 * finds nothing returns a failed result with its own message, and any exception is logged and
 * reported as a generic failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Configurations;
using SystemManagement.Application.Responses.PagePermissions;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Specifications.Permission;
using SystemManagement.Application.Specifications.RolePermission;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.PagerPermissions.Queries
{
    public class GetPagePermissionsQuery : IRequest<Result<GetPagePermissionsResponse>>
    {
        public GetPagePermissionsQuery(int userId, int systemId, string pageName)
        {
            UserId = userId;
            SystemId = systemId;
            PageName = pageName;
        }

        public int UserId { get; set; }
        public int SystemId { get; set; }
        public string PageName {  get; set; }
    }

    internal class GetPagePermissionsQueryHandler : IRequestHandler<GetPagePermissionsQuery, Result<GetPagePermissionsResponse>>
    {
        private readonly PagePermissionMapping _pagePermissionMapping;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetPagePermissionsQuery> _logger;

        public GetPagePermissionsQueryHandler(PagePermissionMapping pagePermissionMapping, IUnitOfWork unitOfWork, ILogger<GetPagePermissionsQuery> logger)
        {
            _pagePermissionMapping = pagePermissionMapping;
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<GetPagePermissionsResponse>> Handle(GetPagePermissionsQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Page names match case-insensitively, but the system id must match exactly. If
                // several mappings match, only the first in configuration order is used.
                PagePermissionMapping.PagePermissionMap? pagePermission = _pagePermissionMapping.PagePermissions.FirstOrDefault(ppm => ppm.SystemId == request.SystemId && ppm.PageName.Equals(request.PageName, StringComparison.OrdinalIgnoreCase));

                if (pagePermission is null)
                {
                    return Result<GetPagePermissionsResponse>.Fail("Unable to find the page permissions mapping.");
                }

                // The system record is only checked for existence; nothing from it is read later.
                var system = await _unitOfWork.Repository<SystemManagement.Domain.Entities.System>().WithSpecAsync(new SystemByIdSpec(request.SystemId));

                if (system == null)
                {
                    return Result<GetPagePermissionsResponse>.Fail("Unable to find the system.");
                }

                // The code below reads InternalAccountRoles on the result, so this spec, called
                // with true, must return the user with that collection populated.
                InternalAccount? user = await _unitOfWork.Repository<InternalAccount>().WithSpecAsync(new InternalUserByIdSpec(request.UserId, true));

                if (user == null)
                {
                    return Result<GetPagePermissionsResponse>.Fail("Unable to find the user.");
                }

                // A user without roles is reported as a failure, not as a response with all flags
                // false.
                if (!user.InternalAccountRoles.Any())
                {
                    return Result<GetPagePermissionsResponse>.Fail("There are no roles assigned to the user.");
                }

                // Candidate permissions are this system's permissions matching the page's
                // configured prefix, as the spec filters them.
                var possiblePermissions = await _unitOfWork.Repository<SystemPermission>().ListWithSpecAsync(new PermissionsBySystemIdAndPrefixSpec(request.SystemId, pagePermission.PermissionPrefix));
                if (possiblePermissions is null || possiblePermissions.Count == 0)
                {
                    return Result<GetPagePermissionsResponse>.Fail("No possible permissions were found for the page.");
                }

                // Role permissions are fetched by role id alone, not by system. The intersection
                // below limits them to this page's candidates.
                var roleIds = user.InternalAccountRoles.Select(r => r.FkInternalAccountRoleSystemRoleId).Distinct().ToList();
                var rolePermissions = await _unitOfWork.Repository<SystemRolePermission>().ListWithSpecAsync(new RolePermissionByRoleIdsSpec(roleIds));
                if (rolePermissions is null || rolePermissions.Count == 0)
                {
                    return Result<GetPagePermissionsResponse>.Fail("No permissions found for the user roles.");
                }

                var possiblePermissionIds = possiblePermissions.Select(pp => pp.SystemPermissionId).Distinct().ToList();
                var rolePermissionIds = rolePermissions.Select(rp => rp.FkSystemRolePermissionSystemPermissionId).Distinct().ToList();
                // Example: candidates 10, 11 and 12 with role grants 11, 12 and 40 give allowed
                // ids 11 and 12, so the grant for another page or system drops out.
                var allowedPermissionIds = possiblePermissionIds.Intersect(rolePermissionIds);

                // Keeps the full permission entities so their names can be tested below.
                var allowedPermissions = possiblePermissions.Where(pp => allowedPermissionIds.Contains(pp.SystemPermissionId)).ToList();

                // Each flag is true when any allowed permission name contains the phrase, ignoring
                // case. An empty intersection yields success with all four flags false.
                return Result<GetPagePermissionsResponse>.Success(new GetPagePermissionsResponse
                {
                    AllowCreate = allowedPermissions.Any(ap => ap.PermissionName.Contains("Allow Create", StringComparison.OrdinalIgnoreCase)),
                    AllowDisable = allowedPermissions.Any(ap => ap.PermissionName.Contains("Allow Disable", StringComparison.OrdinalIgnoreCase)),
                    AllowEdit = allowedPermissions.Any(ap => ap.PermissionName.Contains("Allow Edit", StringComparison.OrdinalIgnoreCase)),
                    AllowView = allowedPermissions.Any(ap => ap.PermissionName.Contains("Allow View", StringComparison.OrdinalIgnoreCase))
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetPagePermissionsQuery");
                return Result<GetPagePermissionsResponse>.Fail("An error has occured getting the page permissions.");
            }
        }
    }
}
