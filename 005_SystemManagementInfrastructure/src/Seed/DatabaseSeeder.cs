/*
 * SeedAsync writes all of the first data inside one transaction, using three saves. Each save is
 * there so that keys generated by the database can be copied into the rows that follow. The first
 * save holds the system, value types and organisations. The second holds the phone setting, the
 * permissions and the Administrator role. The last holds the role's permission links, the menu
 * items and the first staff account. Pages come from the PagePermissionMapping configuration
 * section, and a page must appear there for its permissions and menu items to exist.
 */
using Microsoft.Extensions.Configuration;
using SystemManagement.Application.Configurations;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Contexts;
using SystemManagement.Shared.Constants;
using SystemEntity = SystemManagement.Domain.Entities.System;

namespace SystemManagement.Infrastructure.Seed;

/// <summary>
/// The first data of a new database: system 1 and its settings, value types, organisations, the
/// page permissions with an Administrator role holding them, a menu item per page and one staff
/// account (SeedAdmin:Login / SeedAdmin:Password) in that role.
/// </summary>
public class DatabaseSeeder
{
    /// <summary>
    /// Each configured page gets one permission per action, named as the prefix plus the action. A
    /// prefix of Users gives Users Allow View, Users Allow Create, Users Allow Edit and Users Allow
    /// Disable.
    /// </summary>
    private static readonly string[] PermissionActions = { "Allow View", "Allow Create", "Allow Edit", "Allow Disable" };

    /// <summary>
    /// Page name (as in PagePermissionMapping), display name, client route and MudBlazor filled
    /// icon name. Each item needs its page's "Allow View" permission.
    /// </summary>
    private static readonly (string Page, string Name, string Url, string Icon)[] MenuItems =
    {
        ("Users", "Users", "/Users", "People"),
        ("Roles", "Roles", "/Roles", "Security"),
        ("Permissions", "Permissions", "/Permissions", "Lock"),
        ("Menu", "Menu Items", "/MenuItems", "Menu"),
        ("Value Categories", "Value Categories", "/ValueCategories", "Category"),
        ("NorbeNor Stubs", "Stub Registrants", "/NorbeNorStubs", "HowToReg"),
        ("NorbeNor Stubs", "Stub Elections", "/NorbeNorStubsElections", "HowToVote"),
        ("NorbeNor Stubs", "Stub Ballots", "/NorbeNorStubsBallots", "Ballot"),
        ("NorbeNor Stubs", "Stub Voter Alerts", "/NorbeNorStubsVoterAlerts", "NotificationImportant"),
        ("Internal System Settings", "System Settings", "/SystemSettings", "Settings"),
        ("Internal System Settings", "Internal Settings", "/InternalSettings", "AdminPanelSettings"),
        ("Public System Settings", "Public Settings", "/PublicSettings", "Public"),
    };

    private readonly IConfiguration _configuration;
    private readonly string _adminLogin;
    private readonly string _adminPassword;

    /// <summary>
    /// Checks the configuration first, so a missing admin login stops the start before the schema
    /// is made.
    /// </summary>
    public DatabaseSeeder(IConfiguration configuration)
    {
        _configuration = configuration;
        // A missing key throws, but an empty string is accepted as the login or the password.
        _adminLogin = configuration["SeedAdmin:Login"] ?? throw new InvalidOperationException("SeedAdmin:Login is not configured.");
        _adminPassword = configuration["SeedAdmin:Password"] ?? throw new InvalidOperationException("SeedAdmin:Password is not configured.");
    }

    public async Task SeedAsync(SystemManagementContext dbContext)
    {
        // If any step throws before CommitAsync, disposing the uncommitted transaction rolls back
        // the rows already saved. The schema made by EnsureCreatedAsync stays, so a later start
        // does not seed again.
        await using var transaction = await dbContext.Database.BeginTransactionAsync();
        // Every row written shares this one timestamp, so all created and modified dates match.
        DateTime now = DateTime.UtcNow;

        var system = new SystemEntity { InternalName = "system-management", PublicName = "System Management" };
        // Settings added to the system's collection get its key when they are saved, so no key is
        // set here.
        system.SystemSetting.Add(new SystemSetting { InternalName = "logout_minutes", ExternalName = "Logout Minutes", IntValue = 30, IsSettingEnabled = true });
        // A Mail value that is missing from configuration leaves VarcharValue null.
        system.SystemSetting.Add(new SystemSetting { InternalName = "send-as-email-address", ExternalName = "Send As Email Address", VarcharValue = _configuration["Mail:FromEmail"], IsSettingEnabled = true });
        system.SystemSetting.Add(new SystemSetting { InternalName = "send-as-email-name", ExternalName = "Send As Email Name", VarcharValue = _configuration["Mail:FromName"], IsSettingEnabled = true });
        dbContext.Systems.Add(system);

        var text = new SystemValueType { InternalName = "varchar", ExternalName = "Text" };
        dbContext.SystemValueTypes.AddRange(
            text,
            new SystemValueType { InternalName = "int", ExternalName = "Number" },
            new SystemValueType { InternalName = "bit", ExternalName = "Boolean" });

        var state = new AccountOrg { ExternalName = "State Office", InternalName = "state", IsState = true, IsCounty = false, IsVendor = false, FormattedIdentifier = "00" };
        dbContext.AccountOrgs.Add(state);
        // The index i starts at 0. Adams gets ExternalIdentifier 1, FormattedIdentifier 01 and
        // InternalName adams, and Clark gets 3 and 03.
        dbContext.AccountOrgs.AddRange(new[] { "Adams", "Baker", "Clark" }.Select((name, i) => new AccountOrg
        {
            ExternalName = $"{name} County",
            InternalName = name.ToLower(),
            IsCounty = true,
            IsState = false,
            IsVendor = false,
            ExternalIdentifier = i + 1,
            FormattedIdentifier = (i + 1).ToString("00")
        }));
        // This save fills in system.SystemId, text.SystemValueTypeId and state.AccountOrgId, which
        // the next rows copy into their foreign keys.
        await dbContext.SaveChangesAsync();

        // The search of public accounts by phone number looks this setting up.
        dbContext.PublicAccountSystemSettings.Add(new PublicAccountSystemSetting
        {
            InternalName = PublicAccountSystemSettingConstants.PhoneNumberInternalName,
            ExternalName = "Phone Number",
            FkPublicAccountSystemSettingSystemId = system.SystemId,
            FkPublicAccountSystemSettingSystemValueTypeId = text.SystemValueTypeId,
            IsSettingEnabled = true,
            IsSettingUserEditable = true,
            ModifiedDate = now
        });

        // A missing section yields an empty list, and then no permissions, role links or menu
        // items are written.
        var pages = _configuration.GetSection("PagePermissionMapping").Get<PagePermissionMapping>()?.PagePermissions ?? new();
        // Each permission takes its system from the page's SystemId in configuration, not from the
        // system row seeded above.
        var permissions = pages.SelectMany(page => PermissionActions.Select(action => new SystemPermission
        {
            PermissionName = $"{page.PermissionPrefix} {action}",
            FkSystemPermissionSystemId = page.SystemId,
            CreatedDate = now,
            ModifiedDate = now
        })).ToList();
        dbContext.SystemPermissions.AddRange(permissions);

        var administrator = new SystemRole { RoleName = "Administrator", FkSystemRoleSystemId = system.SystemId, IsRoleStatus = true, CreatedDate = now, ModifiedDate = now };
        dbContext.SystemRoles.Add(administrator);
        // The keys of the permissions and of the role exist only after this save, and the links
        // and menu items below need them.
        await dbContext.SaveChangesAsync();

        dbContext.SystemRolePermissions.AddRange(permissions.Select(permission => new SystemRolePermission
        {
            FkSystemRolePermissionSystemRoleId = administrator.SystemRoleId,
            FkSystemRolePermissionSystemPermissionId = permission.SystemPermissionId,
            CreatedDate = now,
            ModifiedDate = now
        }));

        // Several items can share one page: the NorbeNor Stubs page gives four menu items on the
        // same view permission. Items whose page is not configured are skipped.
        foreach (var item in MenuItems)
        {
            var page = pages.FirstOrDefault(p => p.PageName == item.Page);
            if (page is null)
            {
                continue;
            }

            // First always finds a match here, because every configured page received an Allow
            // View permission above.
            var view = permissions.First(p => p.PermissionName == $"{page.PermissionPrefix} Allow View");
            dbContext.SystemMenuItems.Add(new SystemMenuItem
            {
                FkSystemMenuItemSystemId = page.SystemId,
                FkSystemMenuItemSystemPermissionId = view.SystemPermissionId,
                InternalDisplayName = item.Name,
                ExternalDisplayName = item.Name,
                UrlPathLocation = item.Url,
                Icon = item.Icon,
                Tooltip = item.Name
            });
        }

        // The password is stored only as PasswordHasher's hash, and it expires 365 days after
        // seeding.
        var admin = new InternalAccount
        {
            Login = _adminLogin,
            FirstName = "System",
            LastName = "Administrator",
            PasswordHash = PasswordHasher.HashPassword(_adminPassword),
            PasswordSalt = string.Empty,
            PasswordExpirationDate = now.AddDays(365),
            CreatedDatetime = now,
            LastLogin = now,
            FkInternalAccountAccountOrgId = state.AccountOrgId,
            IsAccountDisabled = false,
            IsMfaEnabled = false
        };
        // The link is added through the account's collection, so it takes the account's key on the
        // final save.
        admin.InternalAccountRoles.Add(new InternalAccountRole { FkInternalAccountRoleSystemRoleId = administrator.SystemRoleId, CreatedDate = now, ModifiedDate = now });
        dbContext.InternalAccounts.Add(admin);
        await dbContext.SaveChangesAsync();

        // Only this commit makes the seeded rows permanent.
        await transaction.CommitAsync();
    }
}
