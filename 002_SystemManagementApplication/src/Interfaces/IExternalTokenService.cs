/*
 * Issues tokens for public accounts and reads a public account id back from a token, returning
 * each inside a Result.
 */
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Domain.Entities;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Interfaces
{
    public interface IExternalTokenService
    {
        Task<Result<TokenResponse>> GenerateTokenAsync(PublicAccount account);
        Task<Result<int>> GetPublicAccountIdFromToken(string token);
    }
}
