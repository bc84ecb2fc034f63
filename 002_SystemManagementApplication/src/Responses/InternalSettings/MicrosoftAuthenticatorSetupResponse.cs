/*
 * Returns whether authenticator setup is new and a barcode image URL, empty by default.
 */
namespace SystemManagement.Application.Responses.InternalSettings;

public class MicrosoftAuthenticatorSetupResponse
{
    public bool IsNewSetup { get; set; }
    public string BarcodeImageUrl { get; set; } = string.Empty;
}
