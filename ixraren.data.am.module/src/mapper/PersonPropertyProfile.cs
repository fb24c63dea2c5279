/*
 * Registers AutoMapper conversions for person properties: it builds them from schema or entry
 * outputs, turns them back into entry outputs, and maps the schema type both ways.
 */
using AutoMapper;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.mapper;

public class PersonPropertyProfile : Profile
{
    public PersonPropertyProfile()
    {
        // ReverseMap also registers the schema-to-output direction, matching members by name.
        CreateMap<PropertySchemaOutput, PersonPropertySchema>().ReverseMap();
        CreateMap<EntryPropertyOutput, PersonProperty>();
        CreateMap<PersonProperty, EntryPropertyOutput>()
            .ForMember(x => x.PropertyId, x => x.MapFrom(x => x.PropertySchema.PropertyId));
        CreateMap<PropertySchemaOutput, PersonProperty>()
            .ForMember(x => x.PropertySchemaId, opt => opt.MapFrom(x => x.Id))
            .ForMember(x => x.Value, opt => opt.MapFrom(x => x.DefaultValue));
        CreateMap<EntryPropertySchemaOutput, PersonProperty>()
            .ConstructUsing((src, context) => context.Mapper.Map<PersonProperty>(src.PropertySchemaOutput));
    }
}
