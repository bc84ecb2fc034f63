/*
 * Dialog for adding or editing a value category: it loads the value types and, when editing, the
 * stored category into a command model, then validates and saves it. When parameters are set,
 * LoadData fetches the value types first and rebuilds the model from defaults. For a nonzero
 * CategoryId it then copies the stored record's fields over those defaults. Save stamps the model
 * with a tracking id before sending it, and _isLoading is toggled around both loading and saving.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.Application.Features.ValueCategories.Commands;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Responses.ValueTypes;
using SystemManagement.Application.Responses.ValueCategories;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using System.Net.Http;
using Blazored.FluentValidation;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Forms;
using System.Collections.Generic;

namespace SystemManagement.Client.Pages.ValueCategories;

[Authorize]
public partial class AddEditValueCategoryDialog
{
    #region Blazor Injects
    [Parameter] public string Title { get; set; }
    [Parameter] public int SystemId { get; set; }
    [Parameter] public int CategoryId { get; set; }
    [Inject] public IValueCategoryService CategoryService { get; set; }
    [Inject] public IValueTypeService TypeService { get; set; }
    [Inject] public IInternalAccountService InternalAccountService { get; set; }
    #endregion

    private bool _isLoading = true;
    private bool _isLoadingValueTypes = false;
    private FluentValidationValidator _fluentValidationValidator;
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    /// <summary>
    /// Placeholder so the form has a model before LoadData replaces it.
    /// </summary>
    private AddUpdateValueCategoryCommand model = new AddUpdateValueCategoryCommand(0, string.Empty, string.Empty, true, 0, 0, null);
    private List<GetValueTypeResponse> ValueTypes { get; set; } = new List<GetValueTypeResponse>();

    /// <summary>
    /// Runs again whenever the dialog's parameters are set, so the model is rebuilt and unsaved
    /// edits are discarded each time.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await LoadData();
    }

    private async Task LoadData()
    {
        _isLoading = true;

        await LoadValueTypes();

        model = new AddUpdateValueCategoryCommand(0, string.Empty, string.Empty, true, SystemId, 1, null);
        // A CategoryId of 0 means adding a new category; any other value loads that category for
        // editing.
        if (CategoryId != 0)
        {
            var dataRecord = await CategoryService.GetById(CategoryId);
            if (!dataRecord.Succeeded)
            {
                // On a failed lookup the first service message is shown, the dialog is cancelled,
                // and the early return skips copying from the missing Data.
                _snackBar.Add(dataRecord.Messages.FirstOrDefault(), Severity.Error);
                MudDialog.Cancel();
                return;
            }

            model.Id = dataRecord.Data.Id;
            model.InternalName = dataRecord.Data.InternalName;
            model.ExternalName = dataRecord.Data.ExternalName;
            model.IsEnabled = dataRecord.Data.IsEnabled;
            model.SystemId = dataRecord.Data.SystemId;
            model.ValueTypeId = dataRecord.Data.ValueTypeId;
        }
        else
        {
            model.SystemId = SystemId;
        }

        _isLoading = false;
    }

    private async Task LoadValueTypes()
    {
        _isLoadingValueTypes = true;
        ValueTypes = (await TypeService.GetAll()).Data;
        _isLoadingValueTypes = false;
    }

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    private async Task Save()
    {
        // An invalid form returns before _isLoading is set, so the form stays editable.
        if (!_fluentValidationValidator.Validate()) return;

        _isLoading = true;
        // A tracking id is fetched on every save attempt.
        model.TrackingId = await InternalAccountService.GetTrackingId();
        var response = await CategoryService.Save(model);
        if (response.Succeeded)
        {
            // Closing with Ok(true) lets the opener tell a successful save from a cancel.
            MudDialog.Close(DialogResult.Ok(true));
            _snackBar.Add("The value category data has been saved.", Severity.Success);
        }
        else
        {
            _snackBar.Add("An error occurred saving the value category.", Severity.Error);
        }
        _isLoading = false;
    }
}
