using System.Security.Claims;
using Microsoft.EntityFrameworkCore;
using SystemManagement.Application.Configurations;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Services;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Contexts;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Infrastructure.Services;

/// <summary>
/// Tokens of staff accounts; they carry one "Permission" claim per permission the account's roles
/// hold.
/// </summary>
public class InternalTokenService : IInternalTokenService
{
    private readonly SystemManagementContext _dbContext;
    private readonly JwtConfig _jwtConfig;

    public InternalTokenService(SystemManagementContext dbContext, JwtConfig jwtConfig)
    {
        _dbContext = dbContext;
        _jwtConfig = jwtConfig;
    }

    public async Task<Result<TokenResponse>> GenerateTokenAsync(InternalAccount account)
    {
        var permissions = await (
            from accountRole in _dbContext.InternalAccountRoles
            join rolePermission in _dbContext.SystemRolePermissions
                on accountRole.FkInternalAccountRoleSystemRoleId equals rolePermission.FkSystemRolePermissionSystemRoleId
            join permission in _dbContext.SystemPermissions
                on rolePermission.FkSystemRolePermissionSystemPermissionId equals permission.SystemPermissionId
            where accountRole.FkInternalAccountRoleInternalAccountId == account.InternalAccountId
            select permission.PermissionName).Distinct().ToListAsync();

        var claims = new List<Claim>
        {
            new(ClaimTypes.NameIdentifier, account.InternalAccountId.ToString()),
            new(ClaimTypes.Email, account.Login),
            new(ClaimTypes.Name, account.FirstName ?? string.Empty),
            new(ClaimTypes.Surname, account.LastName ?? string.Empty),
            new("Organization", account.FkInternalAccountAccountOrg?.ExternalName ?? string.Empty),
            new(JwtTokenHelper.AccountTypeClaim, JwtTokenHelper.InternalAccountType)
        };
        claims.AddRange(permissions.Select(p => new Claim("Permission", p)));

        return Result<TokenResponse>.Success(JwtTokenHelper.CreateToken(_jwtConfig, claims));
    }

    public async Task<Result<int>> GetUserIdFromToken(string token)
    {
        int? id = await JwtTokenHelper.ReadAccountId(_jwtConfig, token, JwtTokenHelper.InternalAccountType);
        return id is null ? Result<int>.Fail("Invalid token") : Result<int>.Success(id.Value);
    }
}
