/*
 * Issues tokens for internal accounts and reads the user id back from a token, returning both
 * inside a Result.
 */
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Domain.Entities;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Services
{
    public interface IInternalTokenService
    {
        Task<Result<TokenResponse>> GenerateTokenAsync(InternalAccount account);
        Task<Result<int>> GetUserIdFromToken(string token);
    }
}
