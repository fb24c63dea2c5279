/*
 * Registers AutoMapper conversions for level properties: it creates them from schema or entry
 * outputs, maps them back into entry outputs, and maps the schema type both ways.
 */
using AutoMapper;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.mapper;

public class LevelPropertyProfile : Profile
{
    public LevelPropertyProfile()
    {
        CreateMap<PropertySchemaOutput, LevelPropertySchema>().ReverseMap();
        CreateMap<EntryPropertyOutput, LevelProperty>();
        CreateMap<LevelProperty, EntryPropertyOutput>()
            .ForMember(x => x.PropertyId, x => x.MapFrom(x => x.PropertySchema.PropertyId));
        CreateMap<PropertySchemaOutput, LevelProperty>()
            .ForMember(x => x.PropertySchemaId, opt => opt.MapFrom(x => x.Id))
            .ForMember(x => x.Value, opt => opt.MapFrom(x => x.DefaultValue));
        // The construction is delegated to the schema map above, so the property starts from the
        // nested schema's Id and DefaultValue.
        CreateMap<EntryPropertySchemaOutput, LevelProperty>()
            .ConstructUsing((src, context) => context.Mapper.Map<LevelProperty>(src.PropertySchemaOutput));
    }
}
