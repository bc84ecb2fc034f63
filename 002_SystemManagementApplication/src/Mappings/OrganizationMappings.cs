/*
 * Maps an organization entity to the list response, renaming its key to Id, while other same-named
 * members map by convention.
 */
using AutoMapper;
using SystemManagement.Application.Responses.Organization;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class OrganizationMappings : Profile
    {
        public OrganizationMappings()
        {
            CreateMap<AccountOrg, GetAllOrganizationsResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.AccountOrgId));
        }
    }
}
