using Blazored.FluentValidation;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SystemManagement.Application.Requests;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.Authentication;

/// <summary>
/// The page the create-password and forgot-password mails link to: "type" 1 is a staff account,
/// 0 a public one; "email" names the account and "id" is the one its mail carried.
/// </summary>
public partial class ResetPassword
{
    [Inject] private ISnackbar? _toast { get; set; }
    [Inject] private IInternalAccountService? _internalAccountService { get; set; }
    [Inject] private IExternalAccountService? _externalAccountService { get; set; }

    [SupplyParameterFromQuery] private int Type { get; set; }
    [SupplyParameterFromQuery] private string? Email { get; set; }
    [SupplyParameterFromQuery] private string? Id { get; set; }

    private FluentValidationValidator? _fluentValidationValidator;
    private ResetPasswordRequest Request { get; set; } = new();

    private async Task SubmitAsync()
    {
        if (!await _fluentValidationValidator!.ValidateAsync()) return;

        Request.Email = Email ?? string.Empty;
        Request.Id = Id ?? string.Empty;
        var isInternal = Type == 1;
        var result = isInternal
            ? await _internalAccountService!.ResetPassword(Request)
            : await _externalAccountService!.ResetPassword(Request);
        _toast!.Add(result.Messages.FirstOrDefault() ?? string.Empty, result.Succeeded ? Severity.Success : Severity.Error);
        if (result.Succeeded) _navigationManager.NavigateTo(isInternal ? "/admin/login" : "/login");
    }
}
