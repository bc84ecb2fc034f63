/*
 * Declares an AutoMapper profile that turns InternalAccount entities into two response types: a
 * detailed user view that flattens the linked organization and MFA type, and a smaller view
 * carrying the account identifier, names and login.
 */
using AutoMapper;
using SystemManagement.Application.Features.InternalUser;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class InternalUserMappings : Profile
    {
        public InternalUserMappings()
        {
            // Email comes from Login, organization fields are read through the
            // FkInternalAccountAccountOrg navigation, MfaType is taken from an MfaDataHelper built
            // on the stored MfaSecret, and null IsCounty or IsState values become false.
            CreateMap<InternalAccount, GetInternalUserResponse>()
                .ForMember(f => f.Email, o => o.MapFrom(f => f.Login))
                .ForMember(f => f.OrganizationId, o => o.MapFrom(f => f.FkInternalAccountAccountOrgId))
                .ForMember(f => f.Id, o => o.MapFrom(f => f.InternalAccountId))
                .ForMember(f => f.OrganizationName, o => o.MapFrom(f => f.FkInternalAccountAccountOrg.ExternalName))
                .ForMember(f => f.IsVendorOrganization, o => o.MapFrom(f => f.FkInternalAccountAccountOrg.IsVendor))
                .ForMember(f => f.PasswordExpirationDate, o => o.MapFrom(f => f.PasswordExpirationDate))
                .ForMember(f => f.MfaType, o => o.MapFrom(f => new MfaDataHelper(f.MfaSecret).Type))
                .ForMember(f => f.IsCounty, o => o.MapFrom(f => f.FkInternalAccountAccountOrg.IsCounty ?? false))
                .ForMember(f => f.IsState, o => o.MapFrom(f => f.FkInternalAccountAccountOrg.IsState ?? false))
                .ForMember(f => f.InternalOrganizationName, o => o.MapFrom(f => f.FkInternalAccountAccountOrg.InternalName));
            // Each listed member is copied from the same-named property on InternalAccount.
            CreateMap<InternalAccount, GetInternalUserByLoginResponse>()
                .ForMember(f => f.InternalAccountId, o => o.MapFrom(f => f.InternalAccountId))
                .ForMember(f => f.FirstName, o => o.MapFrom(f => f.FirstName))
                .ForMember(f => f.LastName, o => o.MapFrom(f => f.LastName))
                .ForMember(f => f.Login, o => o.MapFrom(f => f.Login));
        }
    }
}
