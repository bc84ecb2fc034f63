/*
 * Shows the list of stub registrants on a page that needs an authorized user. On start it first
 * checks the page permissions and sends the user to the root page when the page is not viewable,
 * then loads every registrant. A dialog is used both to create and to update registrants, and the
 * list is reloaded only when that dialog is confirmed. The _loading flag is set while a load runs.
 */
using System.Collections.Generic ;
using System.Net.Http ;
using SystemManagement.Application.Responses.StubsRegistrants ;
using SystemManagement.ClientInfrastructure.Services.Interfaces ;
using System.Threading.Tasks ;
using SystemManagement.Shared.Wrapper ;
using MudBlazor ;
using System.Web ;
using Blazored.LocalStorage ;
using Microsoft.AspNetCore.Authorization ;
using Microsoft.AspNetCore.Components ;
using Microsoft.JSInterop ;
using SystemManagement.Client.Extensions ;
using SystemManagement.ClientInfrastructure.Authentication ;
using SystemManagement.ClientInfrastructure.Interceptors ;

namespace SystemManagement.Client.Pages.NorbeNorStubs;

[Authorize]
[Route("/NorbeNorStubs")]
public partial class NorbeNorStubs
{
    #region Services

    [Inject] public IStubsRegistrantsService StubRegistrantService { get; set; } = default!;
    [Inject] private IPagePermissionService PagePermissionsService { get; set; } = default!;

    #endregion

    #region Properties

    /// <summary>
    /// Holds the result of the last load; a failed load resets it to an empty list instead of
    /// keeping the earlier data.
    /// </summary>
    private List<StubsRegistrantResponse>? Registrants { get; set; } = new();
    private bool _loading = true;

    #endregion

    #region eventHandlers


    protected override async Task OnInitializedAsync()
    {
       await GetPagePermissions();
       await LoadData();
    }
    
    
    #endregion

    #region methods

    private async Task GetPagePermissions() {
        // This call fills PagePermissionsService.Permissions, which the next line reads, so the
        // await has to finish first.
        await PagePermissionsService.GetPagePermissions("NorbeNor Stubs");
        
        if (!PagePermissionsService.Permissions.PageIsViewable) {
            _navigationManager.NavigateTo("/", false, false);
        }
    }
    private async Task LoadData()
    {
        _loading = true;

        IResult<List<StubsRegistrantResponse>> response = await StubRegistrantService.GetAll();
        if (response.Succeeded)
        {
            Registrants = response.Data;   
        }
        else
        {
            Registrants = new List<StubsRegistrantResponse>();
            _snackBar.Add("Failed to load registrants.", Severity.Error);
        }
        _loading = false;
    }

    /// <summary>
    /// An id of 0 means create; any other id opens the same dialog to update that registrant, so id
    /// 5 gives the title "Update Stub Registrant".
    /// </summary>
    private async Task AddUpdate(int id = 0)
    {
        string title = "Update Stub Registrant";
        
        if (id == 0)
        {
            title = "Create Stub Registrant";     
        }
        
        var parameters = new DialogParameters<AddEditStubRegistrant>
        {
            { p => p.Title, title },
            { p => p.StubRegistrantId, id },
        };
        
        
        DialogOptions options = new DialogOptions
        {
            MaxWidth = MaxWidth.Small,
            FullWidth = true,
        };
        
        var dialog = await _dialogService.ShowAsync<AddEditStubRegistrant>(title, parameters, options);
        var result = await dialog.Result;

        // Cancelling leaves the list as it was, with no extra service call.
        if (!result.Canceled)
        {
            await LoadData();
        }
    }

    private async Task Refresh() {
        _loading = true;
        await LoadData();
        _loading = false;
    }

    #endregion

    #region Topbar

    #region Injections

    #endregion
    
    #endregion
}
