/*
 * AutoMapper maps both entities to their outputs and back by name, except template Json. That
 * field is decoded from UTF-8 into Data and encoded again on the way back, and a null Data gives
 * an empty array.
 */
using AutoMapper;

using ixraren.data.em.module.models;
using System.Text.Json.Serialization;
using System.Text;

namespace ixraren.data.em.module.mapper;

public class EmProfile : Profile
{
    public EmProfile()
    {
        CreateMap<Configuration, ConfigurationOutput>()
            .ReverseMap();

        CreateMap<Template, TemplateOutput>()

            .ForMember(d => d.Data, o => o.MapFrom(s => Encoding.UTF8.GetString(s.Json)))
            .ReverseMap()
            .ForMember(d => d.Json, o => o.MapFrom(s => Encoding.UTF8.GetBytes(s.Data ?? "")));
    }
}
