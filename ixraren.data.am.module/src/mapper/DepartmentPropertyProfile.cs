/*
 * Registers AutoMapper conversions for department properties: it creates them from schema or entry
 * outputs, maps them back into entry outputs, and maps the schema type both ways.
 */
using AutoMapper;
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.mapper;

public class DepartmentPropertyProfile : Profile
{
    public DepartmentPropertyProfile()
    {
        CreateMap<PropertySchemaOutput, DepartmentPropertySchema>().ReverseMap();
        CreateMap<EntryPropertyOutput, DepartmentProperty>();
        CreateMap<DepartmentProperty, EntryPropertyOutput>()
            .ForMember(x => x.PropertyId, x => x.MapFrom(x => x.PropertySchema.PropertyId));
        // A new property built from a schema takes the schema's Id as its PropertySchemaId and the
        // schema's DefaultValue as its starting Value.
        CreateMap<PropertySchemaOutput, DepartmentProperty>()
            .ForMember(x => x.PropertySchemaId, opt => opt.MapFrom(x => x.Id))
            .ForMember(x => x.Value, opt => opt.MapFrom(x => x.DefaultValue));
        CreateMap<EntryPropertySchemaOutput, DepartmentProperty>()
            .ConstructUsing((src, context) => context.Mapper.Map<DepartmentProperty>(src.PropertySchemaOutput));
    }
}
