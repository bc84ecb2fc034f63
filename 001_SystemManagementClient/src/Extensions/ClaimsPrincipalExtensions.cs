/*
 * Reads single claim values from a signed-in user's principal: email, first name, surname, mobile
 * phone, user id from the NameIdentifier claim, and a custom "Organization" claim. Each helper
 * returns the first matching claim's value, or null when the principal has no such claim.
 */
using System.Security.Claims;

namespace SystemManagement.Client.Extensions;
internal static class ClaimsPrincipalExtensions
{
    internal static string GetEmail(this ClaimsPrincipal claimsPrincipal) =>
        claimsPrincipal.FindFirstValue(ClaimTypes.Email);
    
    /// <summary>
    /// The first name comes from the standard Name claim, not from a given-name claim.
    /// </summary>
    internal static string GetFirstName(this ClaimsPrincipal claimsPrincipal) =>
        claimsPrincipal.FindFirstValue(ClaimTypes.Name);

    internal static string GetLastName(this ClaimsPrincipal claimsPrincipal) =>
        claimsPrincipal.FindFirstValue(ClaimTypes.Surname);

    internal static string GetPhoneNumber(this ClaimsPrincipal claimsPrincipal) =>
        claimsPrincipal.FindFirstValue(ClaimTypes.MobilePhone);

    internal static string GetUserId(this ClaimsPrincipal claimsPrincipal) =>
        claimsPrincipal.FindFirstValue(ClaimTypes.NameIdentifier);
    
    internal static string GetOrganization(this ClaimsPrincipal claimsPrincipal) =>
        claimsPrincipal.FindFirstValue("Organization");
}
