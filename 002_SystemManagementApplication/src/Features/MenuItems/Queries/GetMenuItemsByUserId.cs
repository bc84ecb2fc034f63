using Ardalis.Specification;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Interfaces;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Utilities;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Application.Specifications.SystemSettings;
using SystemManagement.Application.Responses.SystemSetting;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Specifications.RolePermission;
using SystemManagement.Application.Specifications.MenuItems;
using SystemManagement.Application.Responses.MenuItems;


namespace SystemManagement.Application.Features.MenuItems.Queries
{
    /// <summary>
    /// Query for the menu one user may see in one system; SystemInternalName is used to look up
    /// dynamic-url settings and token is appended to links that ask for it.
    /// </summary>
    public record GetMenuItemsByUserIdQuery : IRequest<Result<List<GetMenuItemResponse>>>
    {
        public int UserId { get; init; }
        public int SystemId { get; init; }
        public string SystemInternalName { get; init; }
        public string token { get; init; }

        public GetMenuItemsByUserIdQuery(int UserId, int SystemId, string SystemInternalName, string token)
        {
            this.UserId = UserId;
            this.SystemId = SystemId;
            this.SystemInternalName = SystemInternalName;
            this.token = token;
        }

        public void Deconstruct(out int UserId, out int SystemId, out string SystemInternalName, out string token)
        {
            UserId = this.UserId;
            SystemId = this.SystemId;
            SystemInternalName = this.SystemInternalName;
            token = this.token;
        }
    }

    internal class GetMenuItemsByUserIdQueryHandler : IRequestHandler<GetMenuItemsByUserIdQuery, Result<List<GetMenuItemResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetMenuItemsByUserIdQuery> _logger;
        private readonly MenuItemHelper _menuItemHelper;

        public GetMenuItemsByUserIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetMenuItemsByUserIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            // The helper shares this handler's unit of work, so it reads from the same context.
            _menuItemHelper = new MenuItemHelper(_unitOfWork);
        }

        public async Task<Result<List<GetMenuItemResponse>>> Handle(GetMenuItemsByUserIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                #region validate user

                // Query the database
                var user = await _unitOfWork.Repository<Domain.Entities.InternalAccount>()
                    .WithSpecAsync(new InternalUserByIdSpec(request.UserId, true));

                // see if user exists and user roles
                if (user == null)
                {
                    return await Result<List<GetMenuItemResponse>>.FailAsync("Unable to find the user");
                }

                // Roles come from the user loaded with the spec flag set to true; the role ids
                // below are drawn from this collection.
                var roles = user.InternalAccountRoles;

                var roleIds = roles.Select(r => r.FkInternalAccountRoleSystemRoleId).ToList();

                // get permissions for system via role id
                var rolePermissions = await _unitOfWork.Repository<Domain.Entities.SystemRolePermission>()
                    .ListWithSpecAsync(new RolePermissionByRoleIdsSpec(roleIds));

                #endregion

                #region validate permissions

                // A user with no role permissions gets a failed Result, not an empty menu.
                if (rolePermissions == null || rolePermissions.Count <= 0)
                {
                    return await Result<List<GetMenuItemResponse>>.FailAsync("No permissions found for the user");
                }

                List<int> permissionIds = rolePermissions.Select(p => p.FkSystemRolePermissionSystemPermissionId).ToList();

                var menuItemPermissions = await _unitOfWork.Repository<Domain.Entities.SystemMenuItem>()
                                    .ListWithSpecAsync(new MenuItemByPermissionIdsSpec(permissionIds));

                // This check runs before the system filter, so a user whose items all belong to
                // other systems passes here and gets an empty success.
                if (menuItemPermissions == null || menuItemPermissions.Count <= 0)
                {
                    return await Result<List<GetMenuItemResponse>>.FailAsync("No menu items found for the user");
                }

                // filter results to just the system id provided
                menuItemPermissions = menuItemPermissions.Where(mi => mi.FkSystemMenuItemSystemId == request.SystemId).ToList();

                #endregion

                #region process url path location for menu items

                // format urlpath location replace userid placeholder with the actual userid, the username placeholder and token.
                List<SystemMenuItem> updatedMenu = new List<SystemMenuItem>();
                // Items are updated in place, so the loaded entities themselves hold the rewritten
                // urls.
                foreach (var item in menuItemPermissions)
                {
                    if (!string.IsNullOrEmpty(item.UrlPathLocation))
                    {
                        // Dynamic resolution must come first, because the setting value it returns
                        // may itself hold the user id or token markers handled next.
                        if (item.UrlPathLocation.Contains(MenuItemConstants.DYNAMIC_MENU_URL))
                        {
                            item.UrlPathLocation = await GetDynamicUrl(item.UrlPathLocation, request);
                        }

                        // A dynamic url that fell back to "/" holds no markers, so these later
                        // steps leave it alone.
                        if (item.UrlPathLocation.Contains(MenuItemConstants.USER_ID))
                        {
                            item.UrlPathLocation = ReplaceUserIdText(item.UrlPathLocation, request.UserId);
                        }

                        if (item.UrlPathLocation.Contains(MenuItemConstants.APPEND_TOKEN))
                        {
                            // A null login becomes an empty string, and AppendUserNameAndToken
                            // then leaves the marker in the url.
                            item.UrlPathLocation = AppendUserNameAndToken(item.UrlPathLocation, user.Login ?? "", request.token);
                        }
                    }

                    // Items with an empty url are still added, unchanged.
                    updatedMenu.Add(item);
                }

                #endregion

                // format menu items
                return Result<List<GetMenuItemResponse>>.Success(await _menuItemHelper.GetMenuItems(updatedMenu));

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed GetMenuItemsByUserIdQueryHandler");
                return await Result<List<GetMenuItemResponse>>.FailAsync("An error occured fetching menu items for system.");
            }
        }

        /// <summary>
        /// Dynamic urls are urls that are stored in a system setting. Just returns the url from the properly enabled systen settings
        /// </summary>
        /// <param name="urlPathLocation"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<string> GetDynamicUrl(string urlPathLocation, GetMenuItemsByUserIdQuery request)
        {
            // Removing the marker leaves the setting's internal name, so "[[DYNAMIC]]HelpUrl"
            // looks up the setting "HelpUrl".
            string systemSettingInternalName = urlPathLocation.Replace(MenuItemConstants.DYNAMIC_MENU_URL, string.Empty);

            var system = await _unitOfWork.Repository<Domain.Entities.System>()
                .WithSpecAsync(new SystemByInternalNameSpec(request.SystemInternalName));

            if (system == null)
            {
                // The system is found by internal name, not by request.SystemId, so the two can
                // name different systems.
                _logger.LogError($"Unable to find the system based on the internal name '{request.SystemInternalName}'");

                // return url path back to the user so at least they go to the root of the web app on dynamic menu
                return "/";
            }

            // Query the database
            var systemSetting = await _unitOfWork.Repository<Domain.Entities.SystemSetting>()
                    .WithSpecAsync<GetSettingsResponse>(new SystemSettingBySystemIdAndInternalNameSpec(system.SystemId, systemSettingInternalName));

            // single setting but not found or not enabled
            if (systemSetting == null || systemSetting.IsEnabled == false)
            {
                _logger.LogError($"Unable to find {systemSettingInternalName} system setting.");

                // return url path back to the user so at least they go to the root of the web app on dynamic menu
                return "/";
            }

            // return url path back to the user so at least they go to the root of the web app on dynamic menu
            if (string.IsNullOrEmpty(systemSetting.VarcharValue))
                return "/";

            // A user id marker in the setting is replaced here; the caller also checks the
            // returned value again for it.
            if (systemSetting.VarcharValue.Contains(MenuItemConstants.USER_ID))
                systemSetting.VarcharValue = systemSetting.VarcharValue.Replace(MenuItemConstants.USER_ID, request.UserId.ToString());

            return systemSetting.VarcharValue;

        }

        /// <summary>
        /// Replace the USER_ID placeholder with the userId passed in
        /// </summary>
        /// <param name="urlPathLocation"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        private string ReplaceUserIdText(string urlPathLocation, int userId)
        {
            // With an empty input the input is returned as it stands.
            string urlPath = urlPathLocation;

            // this is to handle the case where url is empty, dont append onto it
            if (!string.IsNullOrEmpty(urlPathLocation))
                urlPath = urlPathLocation.Replace(MenuItemConstants.USER_ID, userId.ToString());

            return urlPath;
        }

        /// <summary>
        /// Replaces the APPEND_TOKEN marker with username and token query parameters, starting with
        /// "?" or "&amp;" depending on whether the url already has a query.
        /// </summary>
        private string AppendUserNameAndToken(string urlPathLocation, string userName, string token)
        {
            // If the user name or token is missing, the url comes back with the marker still in
            // it.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(token))
                return urlPathLocation;

            string firstParam = "?";

            // Any "?" in the url counts, so "/a?x=1[[APPEND_TOKEN]]" gets "&username=bob&token=t"
            // in place of the marker.
            if (urlPathLocation.Contains("?"))
                firstParam = "&";

            // Create the string to replace
            string appendText = $"{firstParam}username={Uri.EscapeDataString(userName)}&token={Uri.EscapeDataString(token)}";

            // Replace the placeholder with the actual value
            return urlPathLocation.Replace(MenuItemConstants.APPEND_TOKEN, appendText);
        }
    }
}
