/*
 * Defines the AutoMapper configuration that turns a PublicAccount domain entity into each of the
 * five external-user response shapes. Each response maps from the same entity type. The responses
 * differ only in how many account fields they carry, from four identity fields up to status,
 * timestamps and the two linked ids. Callers map an entity through AutoMapper's mapper rather than
 * calling this class directly.
 */
using AutoMapper;
using SystemManagement.Application.Responses.ExternalUser;
using SystemManagement.Domain.Entities;


namespace SystemManagement.Application.Mappings
{
    public class ExternalUserMappings : Profile
    {
        /// <summary>
        /// The constructor registers every map when AutoMapper creates the profile. A response
        /// whose map is missing here cannot be mapped from PublicAccount and fails at mapping time.
        /// </summary>
        public ExternalUserMappings()
        {
            // Login lookups expose only the id, both names and the login, with no account status
            // or foreign keys.
            CreateMap<PublicAccount, GetExternalUserByLoginResponse>()
                .ForMember(f => f.PublicAccountId, o => { o.MapFrom(f => f.PublicAccountId); })
                .ForMember(f => f.FirstName, o => { o.MapFrom(f => f.FirstName); })
                .ForMember(f => f.LastName, o => { o.MapFrom(f => f.LastName); })
                .ForMember(f => f.Login, o => { o.MapFrom(f => f.Login); });

            // Lookups by id carry the fullest shape, adding disabled and verified flags, the last
            // login, the creation time and the two linked ids.
            CreateMap<PublicAccount, GetExternalUserByIdResponse>()
                .ForMember(f => f.PublicAccountId, o => { o.MapFrom(f => f.PublicAccountId); })
                .ForMember(f => f.FirstName, o => { o.MapFrom(f => f.FirstName); })
                .ForMember(f => f.LastName, o => { o.MapFrom(f => f.LastName); })
                .ForMember(f => f.Login, o => { o.MapFrom(f => f.Login); })
                .ForMember(f => f.IsAccountDisabled, o => { o.MapFrom(f => f.IsAccountDisabled); })
                .ForMember(f => f.IsVerified, o => { o.MapFrom(f => f.IsVerified); })
                .ForMember(f => f.LastLogin, o => { o.MapFrom(f => f.LastLogin); })
                .ForMember(f => f.CreatedDatetime, o => { o.MapFrom(f => f.CreatedDatetime); })
                .ForMember(f => f.AccountOrgId, o => { o.MapFrom(f => f.FkPublicAccountAccountOrgId); })
                .ForMember(f => f.RegistrantId, o => { o.MapFrom(f => f.FkPublicAccountRegistrantId); });

            // Registrant-id lookups return the same four identity fields as the login lookup.
            CreateMap<PublicAccount, GetExternalUserByRegistrantIdResponse>()
                .ForMember(f => f.PublicAccountId, o => { o.MapFrom(f => f.PublicAccountId); })
                .ForMember(f => f.FirstName, o => { o.MapFrom(f => f.FirstName); })
                .ForMember(f => f.LastName, o => { o.MapFrom(f => f.LastName); })
                .ForMember(f => f.Login, o => { o.MapFrom(f => f.Login); });

            // Voter-id results add the organisation and registrant ids but leave out status and
            // timestamps.
            CreateMap<PublicAccount, GetExternalUsersByVoterIdsResponse>()
                .ForMember(f => f.PublicAccountId, o => { o.MapFrom(f => f.PublicAccountId); })
                .ForMember(f => f.FirstName, o => { o.MapFrom(f => f.FirstName); })
                .ForMember(f => f.LastName, o => { o.MapFrom(f => f.LastName); })
                .ForMember(f => f.Login, o => { o.MapFrom(f => f.Login); })
                .ForMember(f => f.AccountOrgId, o => { o.MapFrom(f => f.FkPublicAccountAccountOrgId); })
                .ForMember(f => f.RegistrantId, o => { o.MapFrom(f => f.FkPublicAccountRegistrantId); });

            // Search-term results use the same ten fields as the lookup by id.
            CreateMap<PublicAccount, GetExternalUsersBySearchTermResponse>()
                .ForMember(f => f.PublicAccountId, o => { o.MapFrom(f => f.PublicAccountId); })
                .ForMember(f => f.FirstName, o => { o.MapFrom(f => f.FirstName); })
                .ForMember(f => f.LastName, o => { o.MapFrom(f => f.LastName); })
                .ForMember(f => f.Login, o => { o.MapFrom(f => f.Login); })
                .ForMember(f => f.IsAccountDisabled, o => { o.MapFrom(f => f.IsAccountDisabled); })
                .ForMember(f => f.IsVerified, o => { o.MapFrom(f => f.IsVerified); })
                .ForMember(f => f.LastLogin, o => { o.MapFrom(f => f.LastLogin); })
                .ForMember(f => f.CreatedDatetime, o => { o.MapFrom(f => f.CreatedDatetime); })
                .ForMember(f => f.AccountOrgId, o => { o.MapFrom(f => f.FkPublicAccountAccountOrgId); })
                .ForMember(f => f.RegistrantId, o => { o.MapFrom(f => f.FkPublicAccountRegistrantId); });
        }
    }
}
