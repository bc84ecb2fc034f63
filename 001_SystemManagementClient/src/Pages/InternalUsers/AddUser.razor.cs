/*
 * Blazor page that creates an internal user account. Each time parameters are set, it first checks
 * the caller's create permission for the "Users" page and then loads organizations and systems.
 * Picking a system loads that system's roles, which the markup shows as chips; the chosen chip
 * values are copied into the command only at submit. Submitting validates the form, fetches a
 * tracking id, posts the command and, on success, requests a create-password email before
 * returning to the user list.
 */
#nullable enable

#pragma warning disable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using Blazored.LocalStorage;
using FluentValidation;
using FluentValidation.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using Severity = MudBlazor.Severity;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Responses.Organization;
using SystemManagement.Application.Responses.System;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Responses.Role;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared;
using SystemManagement.Shared.Wrapper;
using Microsoft.AspNetCore.Components;


namespace SystemManagement.Client.Pages.InternalUsers;

[Authorize]
[Route("/Users/Add")]
public partial class AddUser
{
    #region Injects

    //Custom
    [Inject]
    private ClientInfrastructure.Services.Interfaces.IInternalAccountService InternalAccountService { get; set; } = default!;
    [Inject]
    private ClientInfrastructure.Services.Interfaces.IOrganizationService OrganizationService { get; set; } = default!;
    [Inject]
    private ClientInfrastructure.Services.Interfaces.ISystemService SystemService { get; set; } = default!;
    [Inject]
    private ClientInfrastructure.Services.Interfaces.IRoleService RoleService { get; set; } = default!;

    [Inject]
    private ClientInfrastructure.Services.Interfaces.IPagePermissionService PagePermissionsService { get; set; } = default!;

    #endregion
    [Parameter]

    public int Id { get; set; }
    /// <summary>
    /// Command bound to the form. OrganizationId gets a default in LoadOrganizations, and RoleIds
    /// is rebuilt from the chip selection on every submit.
    /// </summary>
    public AddInternalUserCommand Model { get; set; } = new();
    private FluentValidationValidator _fluentValidationValidator = default!;
    public List<GetAllOrganizationsResponse> Organizations { get; set; } = new();
    public List<GetRolesBySystemResponse> Roles = new();
    public List<GetAllSystemsResponse> Systems { get; set; } = new();

    /// <summary>
    /// Bound to the chip set's selected values, the role ids. It stays null until a chip is picked.
    /// </summary>
    private IReadOnlyCollection<int> selected = default!;
    public List<int> SelectedRoles { get; set; } = new();

    private List<BreadcrumbItem> _items = new()
    {
        new BreadcrumbItem("Users", href: "/Users", disabled: false),
        new BreadcrumbItem("Add User", href: null, disabled: true)
    };

    public GetAllSystemsResponse SelectedSystem { get; set; }

    private bool _loading = true;
    private bool _foundUser = false;
    private bool _loadingRoles = false;

    /// <summary>
    /// The permission check is awaited before loading, so a caller without create rights is sent
    /// away before any data requests start.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await GetPagePermissions();
        await LoadData();
    }

    private async Task GetPagePermissions()
    {
        await PagePermissionsService.GetPagePermissions("Users");
        // NavigateTo with forceLoad false and replace false stays inside the client app and keeps
        // this page in the browser history.
        if (!PagePermissionsService.Permissions.AllowCreate)
        {
            _navigationManager.NavigateTo("/users", false, false);
        }
    }
    public async Task LoadData()
    {
        _loading = true;

        // Both requests run concurrently. _loading is cleared only after both complete, and if
        // either throws, WhenAll rethrows and the flag stays true.
        await Task.WhenAll(LoadOrganizations(), LoadSystems());


        _loading = false;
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
            // Falling back to an empty list means the system picker renders with no entries
            // instead of keeping stale data.
            Systems = new List<GetAllSystemsResponse>();
            _snackBar.Add("Failed to load systems..", Severity.Error);
        }
    }
    public async Task LoadOrganizations()
    {

        // Unlike LoadSystems, this uses Data without checking Succeeded.
        Organizations = (await OrganizationService.GetAll()).Data;

        // Defaults the form to the first organization. For organizations with ids 5 and 9 the
        // value is 5, and an empty list gives 0.
        Model.OrganizationId = Organizations.FirstOrDefault()?.Id ?? 0;

        // Re-renders as soon as organizations arrive, without waiting for LoadSystems to finish.
        StateHasChanged();
    }
    public async Task LoadRoles(GetAllSystemsResponse system)
    {
        _loadingRoles = true;
        SelectedSystem = system;
        // Clearing first keeps the previous system's roles from showing while the request runs. On
        // failure the list stays empty.
        this.Roles = new List<GetRolesBySystemResponse>();
        var response = await RoleService.GetBySystem(SelectedSystem.Id);

        if (response.Succeeded)
        {
            this.Roles = response.Data;
        }

        _loadingRoles = false;
    }
    #region Submit
    private async Task SubmitAsync()
    {
        if (_fluentValidationValidator.Validate())
        {
            _loading = true;
            // Clearing before refilling keeps a second submit from adding the same role ids twice.
            this.Model.RoleIds?.Clear();
            // selected is null until a chip is picked, so a user can be created with no roles.
            if (selected != null && selected.Any())
            {
                foreach (var item in selected)
                {
                    // Each chip's Value is set to the role's Id in the markup.
                    this.Model.RoleIds.Add(item);
                }
            }

            // A fresh tracking id is requested for every submit attempt and sent with the command.
            Model.TrackingId = await InternalAccountService.GetTrackingId();

            var response = await InternalAccountService.AddUser(Model);
            if (response.Succeeded)
            {
                _snackBar.Add("User Created!", Severity.Success);

                var emailResponse = await InternalAccountService.SendCreatePasswordEmail(response.Data.Id);

                // The email notice appears only if the response exists, succeeded and reports
                // true. Otherwise nothing is shown, and navigation happens anyway.
                if (emailResponse != null && emailResponse.Succeeded && emailResponse.Data)
                {
                    _snackBar.Add("Create password email has been sent.", Severity.Success);
                }

                _navigationManager.NavigateTo("/Users", false, false);
            }
            else
            {
                // Shows the first server message, or a generic text when the response carries
                // none.
                _snackBar.Add(response.Messages.FirstOrDefault() ?? "Failed to create user", Severity.Error);
            }

            _loading = false;
        }
        
    }
    #endregion
}
