/*
 * Maps shiftwork interval properties and schemas to and from their output types.
 */
using ixraren.data.am.module.models;
using AutoMapper;

namespace ixraren.data.am.module.mapper
{
    public class TimezoneShiftworkIntervalPropertyProfile : Profile
    {
        public TimezoneShiftworkIntervalPropertyProfile()
        {
            CreateMap<PropertySchemaOutput, TimezoneShiftworkIntervalPropertySchema>().ReverseMap();

            CreateMap<EntryPropertyOutput, TimezoneShiftworkIntervalProperty>();
            // An expression-based MapFrom is null-safe, so a property with no loaded
            // PropertySchema gets a default PropertyId instead of throwing.
            CreateMap<TimezoneShiftworkIntervalProperty, EntryPropertyOutput>()
                .ForMember(x => x.PropertyId, x => x.MapFrom(x => x.PropertySchema.PropertyId));

            // Turns a schema into a fresh property; for example, a schema with Id S and
            // DefaultValue D gives PropertySchemaId S and Value D.
            CreateMap<PropertySchemaOutput, TimezoneShiftworkIntervalProperty>()
                .ForMember(x => x.PropertySchemaId, opt => opt.MapFrom(x => x.Id))
                .ForMember(x => x.Value, opt => opt.MapFrom(x => x.DefaultValue));

            CreateMap<EntryPropertySchemaOutput, TimezoneShiftworkIntervalProperty>()
                .ConstructUsing((src, context) => context.Mapper.Map<TimezoneShiftworkIntervalProperty>(src.PropertySchemaOutput));
        }
    }
}
