/*
 * Exposes the current user's claims as key-value pairs and a numeric user id.
 */
namespace SystemManagement.Infrastructure.Interfaces
{
    public interface ICurrentUserService
    {
        List<KeyValuePair<string, string>> Claims { get; set; }
        int UserId { get; }
         
    }
}
