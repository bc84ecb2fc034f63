using Ardalis.Specification;
using Microsoft.EntityFrameworkCore;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalUser
{
    public class ExternalUsersBySearchTermSpec : Specification<PublicAccount>
    {
        /// <summary>
        /// Branch order matters: numeric terms are checked first, then two-word names, then
        /// email-like terms.
        /// </summary>
        public ExternalUsersBySearchTermSpec(string searchTerm)
        {
            // A numeric term also matches the registrant id exactly, besides free-text name and
            // login.
            if (int.TryParse(searchTerm, out int result))
            {
                //public users who have registration ids
                Query.Where(c => EF.Functions.FreeText(c.FirstName, searchTerm)
                                 || EF.Functions.FreeText(c.LastName, searchTerm)
                                 || EF.Functions.FreeText(c.Login, searchTerm)
                                 || c.FkPublicAccountRegistrantId == int.Parse(searchTerm));
                return;
            }
            // Splitting on single spaces means double spaces or three words fall through to the
            // general branch.
            string[] searchSeparate = searchTerm.Split(' ');
            // Exactly two words, e.g. "Ann Lee", require first name matching "Ann" and last name
            // matching "Lee".
            if (searchSeparate.Length == 2)
            {
                //public users who do not have registration ids but their first or last name contains part of the search term
                Query.Where(c => EF.Functions.FreeText(c.FirstName, searchSeparate[0])
                                 && EF.Functions.FreeText(c.LastName, searchSeparate[1]));
                return;
            }
            // A term with '@' searches only the login column.
            if (searchTerm.Contains('@'))
            {
                //public users who do not have registration ids but their email (username) contains search term
                Query.Where(c => EF.Functions.FreeText(c.Login, searchTerm));
                return;
            }
            // Any other term matches if first name, last name or login contains it.
            Query.Where(c => EF.Functions.FreeText(c.FirstName, searchTerm)
                             || EF.Functions.FreeText(c.LastName, searchTerm)
                             || EF.Functions.FreeText(c.Login, searchTerm));
        }
    }
}
