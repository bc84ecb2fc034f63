/*
 * Looks up an internal account by its email address.
 */
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Interfaces
{
    public interface IInternalUserRepository
    {
        Task<InternalAccount> FindByEmailAsync(string email);
    }
}
