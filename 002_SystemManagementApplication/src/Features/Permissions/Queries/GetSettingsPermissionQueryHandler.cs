/*
 * Decides whether an internal user may access the setting at a given location and type, returning
 * the answer as Result<bool>. The handler rejects NA inputs, confirms the user exists, then loads
 * the user's account roles, the system roles and the role permissions for those role ids. It then
 * keeps the configured SettingPermissions entries matching the location and type. Only the
 * Settings and AgencyManageWebsite locations are evaluated. There, access needs a role in a listed
 * system and a listed permission. A missing user or an exception gives a failure, while missing
 * role data gives false.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Configurations;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Specifications.InternalAccountRoles;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Specifications.RolePermission;
using SystemManagement.Application.Specifications.SystemRoles;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Permissions.Queries
{
    internal class GetSettingsPermissionQueryHandler : IRequestHandler<GetSettingsPermissionQuery, Result<bool>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly SettingPermissions _settingPermissions;
        private readonly ILogger<GetSettingsPermissionQuery> _logger;

        public GetSettingsPermissionQueryHandler(IUnitOfWork unitOfWork, SettingPermissions settingPermissions, ILogger<GetSettingsPermissionQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _settingPermissions = settingPermissions;
            _logger = logger;
        }

        public async Task<Result<bool>> Handle(GetSettingsPermissionQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Input validation happens before any database work, so an NA location or type
                // costs no queries.
                if (request.Location == SettingPermissions.SettingValues.EnumLocation.NA)
                {
                    return await Result<bool>.FailAsync("An invalid location was detected.");
                }

                if (request.Type == SettingPermissions.SettingValues.EnumType.NA)
                {

                    return await Result<bool>.FailAsync("An invalid type was detected.");
                }

                // The user is only checked for existence here; its loaded data is not used
                // further.
                var user = await _unitOfWork.Repository<InternalAccount>().WithSpecAsync<GetInternalUserResponse>(new InternalUserByIdSpec(request.UserId));

                if (user == null)
                {
                    return await Result<bool>.FailAsync("An error occurred getting the internal user");
                }

                var accountRoles = await _unitOfWork.Repository<InternalAccountRole>().ListWithSpecAsync(new InternalAccountRoleByUserIdSpec(request.UserId));

                // This only catches null: an empty role list passes on and still ends as false,
                // because Any over an empty list returns false.
                if (accountRoles == null)
                {
                    return await Result<bool>.SuccessAsync(false);
                }

                // The same role ids drive both the system role query and the role permission query
                // below.
                var roleIds = accountRoles.Select(r => r.FkInternalAccountRoleSystemRoleId).ToList();

                // GET SYSTEM ROLES FOR EACH OF THOSE ROLE IDS
                var systemRoles = await _unitOfWork.Repository<SystemRole>().ListWithSpecAsync(new SystemRolesByRoleIdsSpec(roleIds));
                if (systemRoles == null)
                {
                    return await Result<bool>.SuccessAsync(false);
                }

                // GET SYSTEM ROLE PERMISSIONS FOR EACH OF THOSE ROLE IDS
                var rolePermissions = await _unitOfWork.Repository<SystemRolePermission>().ListWithSpecAsync(new RolePermissionByRoleIdsSpec(roleIds));

                if (rolePermissions == null)
                {
                    return await Result<bool>.SuccessAsync(false);
                }

                // If no configured entry matches the location and type, allowed is empty and both
                // checks in HasAccess return false.
                var allowed = _settingPermissions.Settings.Where(s => s.Location == request.Location && s.Type == request.Type).ToList();

                // Any location other than these two falls through to a plain false result.
                switch (request.Location)
                {
                    case (SettingPermissions.SettingValues.EnumLocation.Settings):
                    case (SettingPermissions.SettingValues.EnumLocation.AgencyManageWebsite):
                        return HasAccess(systemRoles, rolePermissions, allowed);
                }

                return await Result<bool>.SuccessAsync(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred getting the view setting permissions.");
                return await Result<bool>.FailAsync("An error occurred getting the view setting permissions.");
            }
        }

        private Result<bool> HasAccess(List<SystemRole> systemRoles, List<SystemRolePermission> permissions, List<SettingPermissions.SettingValues> allowed)
        {
            // The two checks each scan the whole allowed list, so the matched system and the
            // matched permission need not come from the same configured entry.
            var assignedToSystem = IsAssignedToSystem(systemRoles, allowed);
            var assignedToPermission = IsAssignedToPermission(permissions, allowed);

            if (!assignedToSystem || !assignedToPermission)
            {
                return Result<bool>.Success(false);
            }

            return Result<bool>.Success(true);
        }

        private bool IsAssignedToSystem(List<SystemRole> systemRoles, List<SettingPermissions.SettingValues> allowed)
        {
            var roleSystemIds = systemRoles.Select(sr => sr.FkSystemRoleSystemId).ToList();
            var settingsSystemIds = allowed.Select(a => a.SystemId).ToList();
            // A role with a null system id becomes 0 through GetValueOrDefault, so it matches only
            // an entry whose SystemId is 0; roles in systems [2, 5] against entries [5] give true.
            return roleSystemIds.Any(system => settingsSystemIds.Contains(system.GetValueOrDefault()));
        }

        private bool IsAssignedToPermission(List<SystemRolePermission> permissions, List<SettingPermissions.SettingValues> allowed)
        {
            var roleSystemPermissionIds = permissions.Select(p => p.FkSystemRolePermissionSystemPermissionId).ToList();
            var settingPermissionIds = allowed.Select(a => a.PermissionId).ToList();
            // For example, role permission ids [4, 7] against allowed permission ids [7] give
            // true, and against [3] give false.
            return roleSystemPermissionIds.Any(permissionId => settingPermissionIds.Contains(permissionId));
        }
    }
}
