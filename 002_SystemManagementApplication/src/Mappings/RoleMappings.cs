/*
 * Registers three role maps, one for each response type, that rename the key to Id, RoleName to
 * Name, IsDefaultRole to IsDefault and IsRoleStatus to IsActive.
 */
using AutoMapper;
using SystemManagement.Application.Responses.Role;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class RoleMappings : Profile        
    {
        public RoleMappings()
        {
            // The same four member rules are repeated in each map because each destination type is
            // registered on its own, so a change to one rule must be made in all three.
            CreateMap<SystemRole, GetRoleByIdResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemRoleId))
                .ForMember(f => f.Name, o => o.MapFrom(f => f.RoleName))
                .ForMember(f => f.IsDefault, o => o.MapFrom(f => f.IsDefaultRole))
                .ForMember(f => f.IsActive, o => o.MapFrom(f => f.IsRoleStatus));

            CreateMap<SystemRole, GetAllRolesResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemRoleId))
                .ForMember(f => f.Name, o => o.MapFrom(f => f.RoleName))
                .ForMember(f => f.IsDefault, o => o.MapFrom(f => f.IsDefaultRole))
                .ForMember(f => f.IsActive, o => o.MapFrom(f => f.IsRoleStatus));

            CreateMap<SystemRole, GetRolesBySystemResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemRoleId))
                .ForMember(f => f.Name, o => o.MapFrom(f => f.RoleName))
                .ForMember(f => f.IsDefault, o => o.MapFrom(f => f.IsDefaultRole))
                .ForMember(f => f.IsActive, o => o.MapFrom(f => f.IsRoleStatus));
        }
    }
}
