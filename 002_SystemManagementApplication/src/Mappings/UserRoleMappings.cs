/*
 * AutoMapper profile flattening an InternalAccountRole and its linked system role into a
 * GetUserRoleResponse.
 */
using SystemManagement.Application.Responses.InternalUser;
using AutoMapper;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class UserRoleMappings : Profile
    {
        public UserRoleMappings()
        {
            // Name and SystemId read through the FkInternalAccountRoleSystemRole navigation, so
            // that related role must be loaded on the source for them to carry values.
            CreateMap<InternalAccountRole, GetUserRoleResponse>()
                .ForMember(f => f.UserRoleId, o => o.MapFrom(f => f.InternalAccountRoleId))
                .ForMember(f => f.Name, o => o.MapFrom(f => f.FkInternalAccountRoleSystemRole.RoleName))
                .ForMember(f => f.RoleId, o => o.MapFrom(f => f.FkInternalAccountRoleSystemRoleId))
                .ForMember(f => f.SystemId, o => o.MapFrom(f => f.FkInternalAccountRoleSystemRole.FkSystemRoleSystemId));
        }
    }
}
