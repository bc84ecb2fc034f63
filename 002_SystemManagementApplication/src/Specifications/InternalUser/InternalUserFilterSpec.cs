/*
 * Filters internal accounts to those whose first name, last name or login contains the filter
 * text; a null, empty or whitespace filter adds no criteria.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.InternalUser
{
    public class InternalUserFilterSpec : Specification<Domain.Entities.InternalAccount>
    {
        public InternalUserFilterSpec(string filterString)
        {
            if (string.IsNullOrWhiteSpace(filterString))
            {
                // Returning before any Where call leaves the specification without criteria, so
                // every account matches.
                return;
            }
            Query.Where(f => f.FirstName.Contains(filterString) || f.LastName.Contains(filterString) || f.Login.Contains(filterString));
        }
    }
}
