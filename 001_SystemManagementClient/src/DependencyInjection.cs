/*
 * Sets up the client's authorization policies and its service registrations.
 * RegisterPermissionClaims adds two account-type policies to an AuthorizationOptions, then one
 * policy for each permission constant it finds by reflection. AddServices maps each client service
 * interface to its implementation and returns the same collection, so the call can be chained.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Services;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Authorization;
using System.Reflection;

namespace SystemManagement.Client;
public static class DependencyInjection
{
    /// <summary>
    /// A user passes "IsInternal" or "IsExternal" only with an AccountType claim of exactly that
    /// value. Each permission policy is named after the permission's string and requires a
    /// Permission claim with that same string.
    /// </summary>
    internal static void RegisterPermissionClaims(AuthorizationOptions options)
    {
        options.AddPolicy("IsInternal", policy => { policy.RequireClaim("AccountType", "Internal"); });
        options.AddPolicy("IsExternal", policy => { policy.RequireClaim("AccountType", "External"); });
        // Reads every public static field, inherited ones included, of each public nested type of
        // Permissions, so new permission constants become policies without being listed here.
        foreach (var field in typeof(Permissions).GetNestedTypes().SelectMany(c => c.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)))
        {
            var permission = field.GetValue(null);
            // Static fields are read with a null target, and a field whose value is null gets no
            // policy.
            if (permission is not null) options.AddPolicy(permission.ToString(), policy => { policy.RequireClaim("Permission", permission.ToString()); });
        }
    }

    internal static IServiceCollection AddServices(this IServiceCollection services)
    {
        // Every registration is transient, so each resolution of an interface builds a new
        // instance.
        return services
            .AddTransient<IStubsVoterAlertsService, StubsVoterAlertsService>()
            .AddTransient<IStubsBallotDataService, StubsBallotDataService>()
            .AddTransient<IStubsElectionsService, StubsElectionsService>()
            .AddTransient<IStubsRegistrantsService, StubsRegistrantsService>()
            .AddTransient<IPagePermissionService, PagePermissionService>()
            .AddTransient<IMenuItemService, MenuItemService>()
            .AddTransient<IExternalSettingService, ExternalSettingService>()
            .AddTransient<IInternalSettingService, InternalSettingService>()
            .AddTransient<ISettingService, SettingService>()
            .AddTransient<IValueTypeService, ValueTypeService>()
            .AddTransient<IValueCategoryService, ValueCategoryService>()
            .AddTransient<IExternalAccountService, ExternalAccountService>()
            .AddTransient<IRolePermissionService, RolePermissionService>()
            .AddTransient<IPermissionsService, PermissionsService>()
            .AddTransient<ISystemService, SystemService>()
            .AddTransient<IRoleService, RoleService>()
            .AddTransient<IOrganizationService, OrganizationService>()
            .AddTransient<IInternalAccountService, InternalAccountService>();
    }
}
