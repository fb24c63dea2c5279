/*
 * Maps timezone properties and schemas to and from their output types, and seeds a property's
 * Value from a schema's DefaultValue.
 */
using ixraren.data.am.module.models;
using AutoMapper;

namespace ixraren.data.am.module.mapper
{
    public class TimezonePropertyProfile : Profile
    {
        public TimezonePropertyProfile()
        {
            CreateMap<PropertySchemaOutput, TimezonePropertySchema>().ReverseMap();

            CreateMap<EntryPropertyOutput, TimezoneProperty>();
            CreateMap<TimezoneProperty, EntryPropertyOutput>()
                .ForMember(x => x.PropertyId, x => x.MapFrom(x => x.PropertySchema.PropertyId));

            CreateMap<PropertySchemaOutput, TimezoneProperty>()
                .ForMember(x => x.PropertySchemaId, opt => opt.MapFrom(x => x.Id))
                .ForMember(x => x.Value, opt => opt.MapFrom(x => x.DefaultValue));

            // The result is constructed through the PropertySchemaOutput map, so PropertySchemaId
            // and Value come from the inner schema. AutoMapper then maps same-named members of the
            // entry onto the result by convention.
            CreateMap<EntryPropertySchemaOutput, TimezoneProperty>()
                .ConstructUsing((src, context) => context.Mapper.Map<TimezoneProperty>(src.PropertySchemaOutput));
        }
    }
}
