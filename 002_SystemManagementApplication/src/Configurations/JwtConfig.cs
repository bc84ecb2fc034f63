/*
 * Holds a JWT secret and an expiry in hours, which stays 18 when configuration gives none.
 */
namespace SystemManagement.Application.Configurations;
public class JwtConfig
{
    public string? Secret { get; set; }
    public int ExpireHours { get; set; } = 18;
}
