/*
 * Builds an editable checklist of one system's permissions for a role and writes every row back on
 * save. Each time parameters are set, LoadData fetches the system's permissions and the role's
 * assigned ones, marks a row enabled when the role already holds it, and sorts the rows. Save
 * sends one command per row with a single tracking id, then closes the dialog with an Ok result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SystemManagement.Application.Features.RolePermissions.Commands;
using SystemManagement.Application.Responses.RolePermissions;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.Roles;

[Authorize]
public partial class AddEditRolePermissionsDialog
{
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

    [Parameter] public int RoleId { get; set; }
    [Parameter] public string RoleName { get; set; }

    [Parameter] public string Title { get; set; }
    [Parameter] public int SystemId { get; set; }

    MudTable<RolePermissionsItem> _table;

    [Inject] public IPermissionsService PermissionsService { get; set; }

    [Inject] public IRolePermissionService RolePermissionService { get; set; }

    [Inject] public IInternalAccountService InternalAccountService { get; set; }

    private bool _isLoading = true;

    private List<RolePermissionsItem> _permissions { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        await LoadData();
    }

    /// <summary>
    /// The single task in WhenAll means a failure in LoadPermissions propagates from here, and
    /// _isLoading then stays true.
    /// </summary>
    private async Task LoadData()
    {
        _isLoading = true;
        await Task.WhenAll(
            new List<Task>
            {
                LoadPermissions()
            });

        _isLoading = false;
    }

    private async Task LoadPermissions()
    {
        var permissionList = await PermissionsService.GetBySystem(SystemId);
        var permissions = await RolePermissionService.GetByRoleId(RoleId);

        // The list is rebuilt from scratch on each load, so unsaved toggles are discarded whenever
        // parameters are set again.
        _permissions = new List<RolePermissionsItem>();

        foreach (var permission in permissionList.Data)
        {
            // A row is enabled when any of the role's permissions has the same id, so duplicates
            // in the role data still yield one row per system permission.
            var permissionFound =
                permissions.Data.Any(ap => ap.PermissionId == permission.Id);

            _permissions.Add(new RolePermissionsItem
            {
                RoleId = RoleId, PermissionId = permission.Id, PermissionName = permission.Name,
                IsEnabled = permissionFound
            });
        }

        // Example: rows B(2), A(5), A(3) end up A(3), A(5), B(2); the id only breaks ties between
        // equal names.
        _permissions = _permissions.OrderBy(p => p.PermissionName).ThenBy(p => p.PermissionId).ToList();
    }

    private void Close()
    {
        MudDialog.Close();
    }

    /// <summary>
    /// The button awaits the returned task, so a failing save is observed, and the dialog closes only
    /// after every save returns.
    /// </summary>
    private async Task Save()
    {
        _isLoading = true;

        var trackingId = await InternalAccountService.GetTrackingId();

        // Rows are saved one at a time in sorted order, and disabled rows are sent too, with
        // IsEnabled false.
        foreach (var permission in _permissions)
        {
            await RolePermissionService.Save(
                new SaveRolePermissionCommand(permission.RoleId, permission.PermissionId, trackingId,
                    permission.IsEnabled));
        }

        // Ok(true) tells the opener the save finished, while Close without a result is the cancel
        // path.
        MudDialog.Close(DialogResult.Ok(true));
        _snackBar.Add("Role permissions have been updated", Severity.Success);

        _isLoading = false;
    }

    private class RolePermissionsItem
    {
        public int RoleId { get; set; }
        public int PermissionId { get; set; }
        public string PermissionName { get; set; }
        public bool IsEnabled { get; set; }
    }
}
