/*
 * Maps property categories both ways and stores schema arrays as JSON text using System.Text.Json
 * defaults.
 */
using ixraren.data.am.module.models;
using AutoMapper;
using System.Text.Json;

namespace ixraren.data.am.module.mapper {
    public class PropertyProfile : Profile {
        public PropertyProfile() {
            CreateMap<PropertyCategoryOutput, PropertyCategory>()
                .ReverseMap();

            CreateMap<PropertySchemaOutput[], string>()
                .ConvertUsing((x, y) => JsonSerializer.Serialize(x, null as JsonSerializerOptions));

            CreateMap<string, PropertySchemaOutput[]>()
                .ConvertUsing((x, y) => JsonSerializer.Deserialize<PropertySchemaOutput[]>(x, null as JsonSerializerOptions) ?? new PropertySchemaOutput[] { });
        }
    }
}
