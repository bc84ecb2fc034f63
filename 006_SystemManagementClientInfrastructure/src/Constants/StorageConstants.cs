namespace SystemManagement.ClientInfrastructure.Constants;

/// <summary>
/// Local storage keys.
/// </summary>
public static class StorageConstants
{
    public static class Tokens
    {
        public const string AuthToken = "authToken";
        public const string RefreshToken = "refreshToken";
        public const string UserImageURL = "userImageURL";
    }
}
