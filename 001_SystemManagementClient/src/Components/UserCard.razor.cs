using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using System.Security.Claims;
using MudBlazor;
using SystemManagement.Client.Extensions;

namespace SystemManagement.Client.Components;

[Authorize]
public partial class UserCard
{
	[Parameter]
	public string? Class { get; set; }

	[Inject]
	private IInternalAccountService InternalAccountService { get; set; } = null!;

	private string FirstName { get; set; } = string.Empty;
	private string? SecondName { get; set; } = string.Empty;
	private string? FirstLetterOfName { get; set; } = "";
	private string? Organization { get; set; } = string.Empty;
	private string? Email { get; set; }
	private bool IsPasswordExpired { get; set; }

	/// <summary>
	/// Loads the data after rendering the component.
	/// </summary>
	/// <param name="firstRender">Indicates if it is the first render.</param>
	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// Loads only once, after the first render, and relies on StateHasChanged to show the data.
		if (firstRender)
		{
			await LoadDataAsync();
		}
	}

	/// <summary>
	/// Loads the data for the user card.
	/// This method retrieves the authentication state provider,
	/// gets the user claims principal, and extracts the email from the claims.
	/// It then removes the ".com" extension from the email and assigns it to the Email property.
	/// Finally, it calls the StateHasChanged method to trigger a re-render of the component.
	/// </summary>
	private async Task LoadDataAsync()
	{
		AuthenticationState authState = await _stateProvider.GetAuthenticationStateAsync();
		ClaimsPrincipal user = authState.User;

		Email = user.GetEmail()?.Replace(".com", string.Empty) ?? string.Empty;
		FirstName = user.GetFirstName() ?? string.Empty;
		SecondName = user.GetLastName() ?? string.Empty;
		Organization = user.GetOrganization() ?? string.Empty;

		// Without a first name the avatar letter stays empty.
		if (FirstName?.Length > 0)
			FirstLetterOfName = FirstName.Substring(0, 1);
		
		string? id = user.GetUserId();
		
		// Counts as expired unless the service returns user data proving otherwise.
		IsPasswordExpired = true;

		// A missing or non-numeric id is sent to the service as 0.
		if (!int.TryParse(id, out int userId))
			userId = 0;
		
		var response = await InternalAccountService.GetUser(userId);

		if (response?.Data != null)
		{
			// Compared with the start of today in UTC, so an expiry date of today already counts
			// as expired.
			IsPasswordExpired = response.Data.PasswordExpirationDate <= DateTime.UtcNow.Date;
		}

		StateHasChanged();
	}
}
