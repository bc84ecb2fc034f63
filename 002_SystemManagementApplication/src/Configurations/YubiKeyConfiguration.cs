/*
 * Holds a client id and an API key, both empty strings until configuration supplies them.
 */
namespace SystemManagement.Application.Configurations;
public class YubiKeyConfiguration
{
    public string ClientId { get; set; } = string.Empty;
    public string ApiKey { get; set; } = string.Empty;
}
