/*
 * Registers AutoMapper maps that turn a SystemRolePermission row into each of three read
 * responses, renaming the key column to Id and the two foreign key columns to RoleId and
 * PermissionId.
 */
using AutoMapper;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Responses.RolePermissions;

namespace SystemManagement.Application.Mappings;

/// <summary>
/// AutoMapper profile for role-permission links; the same entity feeds every response shape, so the
/// foreign key columns are renamed identically in each.
/// </summary>
public class RolePermissionMappings : Profile
{
    /// <summary>
    /// AutoMapper runs this constructor when the profile is added to its configuration; each
    /// CreateMap call below defines one direction only, entity to response, so these responses
    /// cannot be mapped back into entities through this profile.
    /// </summary>
    public RolePermissionMappings()
    {
       CreateMap<SystemRolePermission, GetRolePermissionByIdResponse>()
            .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemRolePermissionId))
            .ForMember(f => f.RoleId, o => o.MapFrom(f => f.FkSystemRolePermissionSystemRoleId))
            .ForMember(f => f.PermissionId, o => o.MapFrom(f => f.FkSystemRolePermissionSystemPermissionId));

        CreateMap<SystemRolePermission, GetRolePermissionByRoleIdResponse>()
            .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemRolePermissionId))
            .ForMember(f => f.RoleId, o => o.MapFrom(f => f.FkSystemRolePermissionSystemRoleId))
            .ForMember(f => f.PermissionId, o => o.MapFrom(f => f.FkSystemRolePermissionSystemPermissionId));

        CreateMap<SystemRolePermission, GetRolePermissionResponse>()
            .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemRolePermissionId))
            .ForMember(f => f.RoleId, o => o.MapFrom(f => f.FkSystemRolePermissionSystemRoleId))
            .ForMember(f => f.PermissionId, o => o.MapFrom(f => f.FkSystemRolePermissionSystemPermissionId));
    }
}
