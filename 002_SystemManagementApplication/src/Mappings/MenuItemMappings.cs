/*
 * Tells AutoMapper how to build the menu item response from a SystemMenuItem entity, renaming its
 * key and foreign-key columns and flattening the names of the parent item and permission.
 */
using AutoMapper;
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class MenuItemMappings : Profile
    {
        public MenuItemMappings()
        {
            // ParentName and PermissionName are read through navigation properties, so they get
            // values only when the parent item and permission were loaded with the entity; Tooltip
            // and UrlPathLocation need explicit maps because their names differ.
            CreateMap<SystemMenuItem, GetMenuItemsByIdResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemMenuItemId))
                .ForMember(f => f.SystemId, o => o.MapFrom(f => f.FkSystemMenuItemSystemId))
                .ForMember(f => f.InternalDisplayName, o => o.MapFrom(f => f.InternalDisplayName))
                .ForMember(f => f.ExternalDisplayName, o => o.MapFrom(f => f.ExternalDisplayName))
                .ForMember(f => f.ParentId, o => o.MapFrom(f => f.FkSystemMenuItemSystemMenuItemIdParent))
                .ForMember(f => f.ParentName, o => o.MapFrom(f => f.FkSystemMenuItemSystemMenuItemIdParentNavigation.ExternalDisplayName))
                .ForMember(f => f.PermissionId, o => o.MapFrom(f => f.FkSystemMenuItemSystemPermissionId))
                .ForMember(f => f.PermissionName, o => o.MapFrom(f => f.FkSystemMenuItemSystemPermission.PermissionName))
                .ForMember(f => f.UrlPath, o => o.MapFrom(f => f.UrlPathLocation))
                .ForMember(f => f.Icon, o => o.MapFrom(f => f.Icon))
                .ForMember(f => f.ToolTip, o => o.MapFrom(f => f.Tooltip));

        }
    }
}
