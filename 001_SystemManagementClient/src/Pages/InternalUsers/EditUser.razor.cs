/*
 * Lets an authorised user edit an internal user's name, organization, account-disabled flag, MFA
 * settings and per-system roles. Each time the parameters are set, page permissions are checked
 * first, and the organizations, the user and the systems are then fetched concurrently. Picking a
 * system loads that system's roles and the roles the user already holds in it. Submitting
 * validates the form, copies the chosen role ids, MFA type and selected system into UpdateModel,
 * sends it, and reports the outcome in a snackbar.
 */
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using SystemManagement.Application.Extensions;
using SystemManagement.Application.Features.Organization.Queries;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Features.System.Queries;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Responses.Organization;
using SystemManagement.Application.Responses.Role;
using SystemManagement.Application.Responses.System;
using SystemManagement.Client.Shared;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.InternalUsers;

[Authorize]
[Route("/Users/{Id:int}")]
public partial class EditUser
{
    /// <summary>
    /// Set to true only after LoadUser succeeds, and to false when the user cannot be fetched.
    /// </summary>
    private bool _foundUser;
    /// <summary>
    /// True while LoadRoles is fetching roles for the chosen system.
    /// </summary>
    private bool _loadingRoles;
    private FluentValidationValidator _fluentValidationValidator;

    [Parameter] public int Id { get; set; }
    [Inject] private IInternalAccountService InternalAccountService { get; set; }
    [Inject] private IOrganizationService OrganizationService { get; set; }
    [Inject] private ISystemService SystemService { get; set; }
    [Inject] private IRoleService RoleService { get; set; }
    [Inject] private IPagePermissionService PagePermissionsService { get; set; }
    [CascadingParameter] public MainLayout Layout { get; set; }

    private bool _loading = true;

    public List<GetAllSystemsResponse> Systems { get; set; } = new();
    public UpdateInternalUserCommand UpdateModel { get; set; } = new();
    public GetAllSystemsResponse SelectedSystem { get; set; }
    /// <summary>
    /// Starts as a formatted minimum date and is replaced by LoadUser with a full sentence, not
    /// just a date.
    /// </summary>
    private string PasswordExpiredDate { get; set; } = DateTime.MinValue.ToString("MM/dd/yyyy");
    private bool IsPasswordValid { get; set; }
    public GetInternalUserResponse UserResponse { get; set; } = new();
    public List<GetAllOrganizationsResponse> Organizations { get; set; } = new();
    public List<GetRolesBySystemResponse> Roles = new();
    public List<GetUserRoleResponse> UserRoles = new();
    public List<int> SelectedRoles { get; set; } = new();
    /// <summary>
    /// SubmitAsync reads this as the role ids to send; when it is null or empty, no role ids are
    /// sent.
    /// </summary>
    IReadOnlyCollection<int> selected { get; set; }
    private string ApiKey { get; set; }
    /// <summary>
    /// This defaults to NotSet until a user is loaded, and it is only sent if the user is saved.
    /// </summary>
    private string SelectedMfaType { get; set; } = Application.Features.InternalUser.InternalUserMfaEnums.MfaTypes.NotSet.GetDisplayName();

    /// <summary>
    /// Every MFA type is offered in the picker.
    /// </summary>
    private List<string> mfaTypes { get; set; } = EnumExtensions.GetEnumList<Application.Features.InternalUser.InternalUserMfaEnums.MfaTypes>();

    private List<BreadcrumbItem> _items =
    [
        new BreadcrumbItem("Users", href: "/Users", disabled: false),
        new BreadcrumbItem("Details", href: null, disabled: true)
    ];

    /// <summary>
    /// Runs again whenever Id changes, so permissions are rechecked before every reload.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await GetPagePermissions();
        await LoadData();
    }
    private async Task GetPagePermissions()
    {
        await PagePermissionsService.GetPagePermissions("Users");
        // Both the edit and the disable permission are required; lacking either one redirects to
        // the user list.
        if (!PagePermissionsService.Permissions.AllowEdit || !PagePermissionsService.Permissions.AllowDisable)
        {
            _navigationManager.NavigateTo("/Users", false, false);
        }
    }
    public async Task LoadData()
    {
        _loading = true;

        // The three loads start together and each writes its own fields, so their completion order
        // does not matter.
        var tasks = new List<Task>
        {
            LoadOrganizations(),
            LoadUser(),
            LoadSystems()
        };

        await Task.WhenAll(tasks);

        _loading = false;
    }

    public async Task LoadOrganizations()
    {
        var response = await OrganizationService.GetAll();
        Organizations = response.Data;
        // Re-renders as soon as organizations arrive, without waiting for the other two loads.
        StateHasChanged();
    }

    public async Task LoadUser()
    {
        var response = await InternalAccountService.GetUser(Id);
        if (response.Succeeded)
        {
            UserResponse = response.Data;
            // The id comes from the route parameter, not from the response.
            UpdateModel.UserId = Id;
            UpdateModel.IsMfaEnabled = response.Data.IsMfaEnabled;
            UpdateModel.FirstName = response.Data.FirstName;
            UpdateModel.LastName = response.Data.LastName;
            UpdateModel.OrganizationId = response.Data.OrganizationId;
            UpdateModel.IsAccountDisabled = response.Data.IsAccountDisabled;
            ApiKey = response.Data.ApiKey;
            IsPasswordValid = true;
            // An expiration on or before today's UTC date counts as expired, as does a missing
            // expiration. For example, an expiration that falls today gives IsPasswordValid false.
            if (response.Data.PasswordExpirationDate == null || response.Data.PasswordExpirationDate <= DateTime.UtcNow.Date)
            {
                IsPasswordValid = false;
            }

            PasswordExpiredDate = string.Empty;

            if (response.Data.PasswordExpirationDate == null)
            {
                PasswordExpiredDate = "Password expiration has not been set.";
            }
            else
            {
                // If the layout's conversion yields null, the text falls back to the minimum date.
                DateTime? date = Layout.ConvertDate(response.Data.PasswordExpirationDate);
                string passwordExpirationText = "Expired on ";

                if (IsPasswordValid)
                {
                    passwordExpirationText = "Expires on ";
                }
                // Produces "Expires on " or "Expired on " followed by the date in MM/dd/yyyy form.
                PasswordExpiredDate = $"{passwordExpirationText}{date ?? DateTime.MinValue:MM/dd/yyyy}";
            }

            // Stored as the display name so it matches the strings in mfaTypes that the picker
            // uses.
            SelectedMfaType = response.Data.MfaType.GetDisplayName();
            _foundUser = true;
        }
        else
        {
            // On failure, UpdateModel keeps whatever values it held before.
            _snackBar.Add("Failed to load user", Severity.Normal);
            _foundUser = false;
        }
    }

    public async Task LoadSystems()
    {
        var response = await SystemService.GetAll();
        if (response.Succeeded)
        {
            Systems = response.Data;
        }
        else
        {
            // Resets to an empty list so a failed load never leaves stale systems showing.
            Systems = new();
            _snackBar.Add("Failed to load systems..", Severity.Error);
        }
    }

    public async Task LoadRoles(GetAllSystemsResponse system)
    {
        _loadingRoles = true;
        SelectedSystem = system;
        // Clears both lists before the fetch, so roles from a previously chosen system are not
        // shown while loading or after a failure.
        Roles = new();
        UserRoles = new();
        var rolesResponse = await RoleService.GetBySystem(SelectedSystem.Id);
        if (rolesResponse.Succeeded)
        {
            Roles = rolesResponse.Data;
            // The user's roles are fetched only when the system's roles loaded successfully.
            await LoadUserRoles();
        }

        // Sorts by name, then by id to break ties; this also runs on the empty list left by a
        // failed fetch.
        Roles = Roles.OrderBy(r => r.Name).ThenBy(r => r.Id).ToList();

        _loadingRoles = false;
    }

    public async Task LoadUserRoles()
    {
        UserRoles = new();
        // Depends on SelectedSystem, which LoadRoles sets before calling this method.
        var rolesResponse = await InternalAccountService.GetUserRoles(Id, SelectedSystem.Id);
        if (rolesResponse.Succeeded)
        {
            UserRoles = rolesResponse.Data;
            foreach (var item in UserRoles)
            {
                SelectedRoles.Add(item.RoleId);
            }
        }
    }

    /// <summary>
    /// Keeps SelectedRoles in step with a chip toggle. Deselecting removes every copy of that id,
    /// including duplicates added earlier.
    /// </summary>
    public void ChipChanged(MudChip<int> chip)
    {
        var id = chip.Value;

        if (chip.Selected)
        {
            SelectedRoles.Add(id);
        }
        else
        {
            SelectedRoles.RemoveAll(f => f == id);
        }
    }
    public bool IsSelected(string name)
    {
        // Matches by role name against the roles loaded for the current system, not by id.
        return UserRoles.Any(f => f.Name == name);
    }

    private async Task SubmitAsync()
    {
        // A failed validation returns before _loading is set, so the page stays interactive.
        var validation = _fluentValidationValidator.Validate();
        if (!validation)
        {
            return;
        }

        _loading = true;
        // Role ids come from the chips currently selected in the chip set, whose values are role
        // ids.
        UpdateModel.RoleIds.Clear();
        if (selected != null && selected.Any())
        {
            foreach (var item in selected)
            {
                UpdateModel.RoleIds.Add(item);
            }
        }

        // A display name that matches no MFA type maps to NotSet.
        UpdateModel.MfaType = SelectedMfaType.GetByDisplayName(Application.Features.InternalUser.InternalUserMfaEnums.MfaTypes.NotSet);
        UpdateModel.TrackingId = await InternalAccountService.GetTrackingId(); 
        // Zero is sent when no system has been chosen.
        UpdateModel.SelectedSystemId = 0;

        if (SelectedSystem != null)
        {
            UpdateModel.SelectedSystemId = SelectedSystem.Id;
        }

        var response = await InternalAccountService.UpdateUser(UpdateModel);

        if (response.Succeeded)
        {
            _snackBar.Add("User Updated", Severity.Success);
        }
        else
        {
            // Shows the first message from the server, or "Error" when the server sent none.
            _snackBar.Add(response.Messages.FirstOrDefault() ?? "Error", Severity.Error);
        }

        // Cleared after both success and failure, so the form can be submitted again.
        _loading = false;
    }

    /// <summary>
    /// Stores only the display name; SubmitAsync converts it to the enum value.
    /// </summary>
    private void MfaTypeChanged(string selected)
    {
        SelectedMfaType = selected;
    }
}
