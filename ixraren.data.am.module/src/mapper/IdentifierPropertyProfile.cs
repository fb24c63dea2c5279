/*
 * Registers AutoMapper conversions for identifier properties: it builds them from schema or entry
 * outputs, turns them back into entry outputs, and maps the schema type in both directions.
 */
using AutoMapper;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.mapper;

public class IdentifierPropertyProfile : Profile
{
    public IdentifierPropertyProfile()
    {
        CreateMap<PropertySchemaOutput, IdentifierPropertySchema>().ReverseMap();
        CreateMap<EntryPropertyOutput, IdentifierProperty>();
        // The output's PropertyId is read from the linked PropertySchema, not from a member of the
        // property itself.
        CreateMap<IdentifierProperty, EntryPropertyOutput>()
            .ForMember(x => x.PropertyId, x => x.MapFrom(x => x.PropertySchema.PropertyId));
        CreateMap<PropertySchemaOutput, IdentifierProperty>()
            .ForMember(x => x.PropertySchemaId, opt => opt.MapFrom(x => x.Id))
            .ForMember(x => x.Value, opt => opt.MapFrom(x => x.DefaultValue));
        CreateMap<EntryPropertySchemaOutput, IdentifierProperty>()
            .ConstructUsing((src, context) => context.Mapper.Map<IdentifierProperty>(src.PropertySchemaOutput));
    }
}
