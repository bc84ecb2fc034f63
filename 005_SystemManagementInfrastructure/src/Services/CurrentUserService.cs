using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using SystemManagement.Infrastructure.Interfaces;

namespace SystemManagement.Infrastructure.Services;

/// <summary>
/// The signed-in user of the current request. UserId is the internal account id, so it is 0
/// without a user, and for a public account's token.
/// </summary>
public class CurrentUserService : ICurrentUserService
{
    public CurrentUserService(IHttpContextAccessor httpContextAccessor)
    {
        var user = httpContextAccessor.HttpContext?.User;
        bool isInternal = user?.FindFirst(JwtTokenHelper.AccountTypeClaim)?.Value == JwtTokenHelper.InternalAccountType;
        UserId = isInternal && int.TryParse(user!.FindFirst(ClaimTypes.NameIdentifier)?.Value, out int id) ? id : 0;
        Claims = user?.Claims.Select(c => new KeyValuePair<string, string>(c.Type, c.Value)).ToList() ?? new();
    }

    public List<KeyValuePair<string, string>> Claims { get; set; }
    public int UserId { get; }
}
