/*
 * AutoMapper profile flattening a SystemValueCategory and its linked value type into a
 * GetValueCategoriesResponse, renaming the key to Id and IsCategoryEnabled to IsEnabled.
 */
using AutoMapper;
using SystemManagement.Application.Responses.ValueCategories;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class ValueCategoryMappings : Profile
    {
        public ValueCategoryMappings()
        {
            // ValueTypeText and ValueTypeInternalText come from the value type's ExternalName and
            // InternalName through the FkSystemValueCategorySystemValueType navigation, so that
            // type must be loaded on the source to fill them.
            CreateMap<SystemValueCategory, GetValueCategoriesResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemValueCategoryId))
                .ForMember(f => f.InternalName, o => o.MapFrom(f => f.InternalName))
                .ForMember(f => f.ExternalName, o => o.MapFrom(f => f.ExternalName))
                .ForMember(f => f.IsEnabled, o => o.MapFrom(f => f.IsCategoryEnabled))
                .ForMember(f => f.SystemId, o => o.MapFrom(f => f.FkSystemValueCategorySystemId))
                .ForMember(f => f.ValueTypeId, o => o.MapFrom(f => f.FkSystemValueCategorySystemValueTypeId))
                .ForMember(f => f.ValueTypeText, o => o.MapFrom(f => f.FkSystemValueCategorySystemValueType.ExternalName))
                .ForMember(f => f.ValueTypeInternalText, o => o.MapFrom(f => f.FkSystemValueCategorySystemValueType.InternalName));
        }
    }
}
