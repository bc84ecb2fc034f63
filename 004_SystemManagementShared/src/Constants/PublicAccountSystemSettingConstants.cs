namespace SystemManagement.Shared.Constants;

public static class PublicAccountSystemSettingConstants
{
    /// <summary>
    /// InternalName of the public account setting that holds the phone number.
    /// </summary>
    public const string PhoneNumberInternalName = "phone_number";
}
