/*
 * AutoMapper profile for timezone interval properties. Schemas and schema outputs convert both
 * ways, and an entry output maps to the property and back, with PropertyId read from the nested
 * schema. A new property can be built from a schema output, which takes the schema's Id as
 * PropertySchemaId and its DefaultValue as Value.
 */
using ixraren.data.am.module.models;
using AutoMapper;

namespace ixraren.data.am.module.mapper
{
    public class TimezoneIntervalPropertyProfile : Profile
    {
        public TimezoneIntervalPropertyProfile()
        {
            CreateMap<PropertySchemaOutput, TimezoneIntervalPropertySchema>().ReverseMap();

            CreateMap<EntryPropertyOutput, TimezoneIntervalProperty>();
            CreateMap<TimezoneIntervalProperty, EntryPropertyOutput>()
                .ForMember(x => x.PropertyId, x => x.MapFrom(x => x.PropertySchema.PropertyId));

            CreateMap<PropertySchemaOutput, TimezoneIntervalProperty>()
                .ForMember(x => x.PropertySchemaId, opt => opt.MapFrom(x => x.Id))
                .ForMember(x => x.Value, opt => opt.MapFrom(x => x.DefaultValue));

            CreateMap<EntryPropertySchemaOutput, TimezoneIntervalProperty>()
                .ConstructUsing((src, context) => context.Mapper.Map<TimezoneIntervalProperty>(src.PropertySchemaOutput));
        }
    }
}
