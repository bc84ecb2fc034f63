using System.Security.Claims;
using Microsoft.EntityFrameworkCore;
using SystemManagement.Application.Configurations;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Contexts;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Infrastructure.Services;

/// <summary>
/// Tokens of public accounts.
/// </summary>
public class ExternalTokenService : IExternalTokenService
{
    private readonly SystemManagementContext _dbContext;
    private readonly JwtConfig _jwtConfig;

    public ExternalTokenService(SystemManagementContext dbContext, JwtConfig jwtConfig)
    {
        _dbContext = dbContext;
        _jwtConfig = jwtConfig;
    }

    public async Task<Result<TokenResponse>> GenerateTokenAsync(PublicAccount account)
    {
        string? organization = account.FkPublicAccountAccountOrgId is null ? null : await _dbContext.AccountOrgs
            .Where(o => o.AccountOrgId == account.FkPublicAccountAccountOrgId)
            .Select(o => o.ExternalName).FirstOrDefaultAsync();

        var claims = new List<Claim>
        {
            new(ClaimTypes.NameIdentifier, account.PublicAccountId.ToString()),
            new(ClaimTypes.Email, account.Login),
            new(ClaimTypes.Name, account.FirstName ?? string.Empty),
            new(ClaimTypes.Surname, account.LastName ?? string.Empty),
            new("Organization", organization ?? string.Empty),
            new(JwtTokenHelper.AccountTypeClaim, JwtTokenHelper.ExternalAccountType)
        };

        return Result<TokenResponse>.Success(JwtTokenHelper.CreateToken(_jwtConfig, claims));
    }

    public async Task<Result<int>> GetPublicAccountIdFromToken(string token)
    {
        int? id = await JwtTokenHelper.ReadAccountId(_jwtConfig, token, JwtTokenHelper.ExternalAccountType);
        return id is null ? Result<int>.Fail("Invalid token") : Result<int>.Success(id.Value);
    }
}
