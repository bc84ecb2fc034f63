/*
 * Returns authenticator setup state, a manual entry code and a barcode image URL, both defaulting
 * to empty.
 */
namespace SystemManagement.Application.Responses.InternalSettings;

public class GoogleAuthenticatorSetupResponse
{
    public bool IsNewSetup { get; set; }
    public string ManualEntryCode { get; set; } = string.Empty;
    public string BarcodeImageUrl { get; set; } = string.Empty;
}
