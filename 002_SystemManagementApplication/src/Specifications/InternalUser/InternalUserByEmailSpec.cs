/*
 * Finds internal accounts by comparing Login with the email after both are lowercased and trimmed,
 * and loads each account's linked organization.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.InternalUser
{
    public class InternalUserByEmailSpec : Specification<InternalAccount>
    {
        public InternalUserByEmailSpec(string email)
        {
            Query.Where(f => f.Login.ToLower().Trim() == email.ToLower().Trim())
                 .Include(F => F.FkInternalAccountAccountOrg);
        }
    }
}
