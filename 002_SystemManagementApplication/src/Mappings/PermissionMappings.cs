/*
 * Registers three permission maps, one for each response type, and each renames the entity key to
 * Id and PermissionName to Name.
 */
using AutoMapper;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class PermissionMappings : Profile
    {        
        public PermissionMappings()
        {
            // Each response type needs its own CreateMap, since AutoMapper will not reuse this map
            // for the other two responses even though their member rules match.
            CreateMap<SystemPermission, GetPermissionByIdResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemPermissionId))
                .ForMember(f => f.Name, o => o.MapFrom(f => f.PermissionName));

            CreateMap<SystemPermission, GetAllPermissionsResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemPermissionId))
                .ForMember(f => f.Name, o => o.MapFrom(f => f.PermissionName));

            CreateMap<SystemPermission, GetPermissionsBySystemResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemPermissionId))
                .ForMember(f => f.Name, o => o.MapFrom(f => f.PermissionName));

        }

    }
}
