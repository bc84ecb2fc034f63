/*
 * MFA method choices for internal users; NotSet is first and so is the default, and Display names
 * replace two member names in the extension lists.
 */
using System.ComponentModel.DataAnnotations;

namespace SystemManagement.Application.Features.InternalUser;
public static class InternalUserMfaEnums
{
    public enum MfaTypes
    {
        NotSet,
        [Display(Name = "Google Authenticator")]
        GoogleAuthenticator,
        [Display(Name = "Microsoft Authenticator")]
        MicrosoftAuthenticator,
        YubiKey
    }
}
