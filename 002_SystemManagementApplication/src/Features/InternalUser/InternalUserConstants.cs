namespace SystemManagement.Application.Features.InternalUser;

public class InternalUserConstants
{
    /// <summary>
    /// A delimtier between the MFA Type and the data: Ex: GoogleAuthenticator|MFA Secret Here
    /// </summary>
    public const string MFA_SECRET_DELIMITER = "|";
    /// <summary>
    /// A delimiter between the MFA Type and the data, but for a cookie
    /// </summary>
    public const string MFA_DATA_DELIMITER = "DATA~~~~~";
    /// <summary>
    /// A response value to Validating MFA so the user gets correct redirection
    /// </summary>
    public const string NEED_MFA = "[[NEED_MFA]]~~~~~";
}
