/*
 * Registers AutoMapper conversions for access point properties: it builds them from schema or
 * entry outputs, turns them back into entry outputs, and maps the schema type in both directions.
 */
using AutoMapper;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.mapper;

public class AccessPointPropertyProfile : Profile
{
    public AccessPointPropertyProfile()
    {
        CreateMap<PropertySchemaOutput, AccessPointPropertySchema>().ReverseMap();
        CreateMap<EntryPropertyOutput, AccessPointProperty>();
        CreateMap<AccessPointProperty, EntryPropertyOutput>()
            .ForMember(x => x.PropertyId, x => x.MapFrom(x => x.PropertySchema.PropertyId));
        CreateMap<PropertySchemaOutput, AccessPointProperty>()
            .ForMember(x => x.PropertySchemaId, opt => opt.MapFrom(x => x.Id))
            .ForMember(x => x.Value, opt => opt.MapFrom(x => x.DefaultValue));
        // The instance is built through the schema map on the nested PropertySchemaOutput, so it
        // starts with that schema's Id and DefaultValue before this map fills the remaining
        // members.
        CreateMap<EntryPropertySchemaOutput, AccessPointProperty>()
            .ConstructUsing((src, context) => context.Mapper.Map<AccessPointProperty>(src.PropertySchemaOutput));
    }
}
