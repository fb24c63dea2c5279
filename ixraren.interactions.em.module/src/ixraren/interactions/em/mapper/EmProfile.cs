/*
 * Registers AutoMapper mappings between the gRPC message types and the data-layer output models,
 * plus string and Guid conversions that AutoMapper applies wherever a member needs that type
 * change.
 */
using System;
using AutoMapper;
using ixraren.data.em.module.models;

namespace ixraren.interactions.em.mapper
{
    public class EmProfile : Profile
    {
        public EmProfile()
        {
            CreateMap<Ixraren.Em.ConfigurationDescriptor, ConfigurationOutput>()
                .ReverseMap();
            
            CreateMap<Ixraren.Em.TemplateListItem, TemplateListItemOutput>()
                .ReverseMap();
            
            // Login, CreatedAt and UpdatedAt are ignored, so they keep their default values on the
            // output and need no matching source member.
            CreateMap<Ixraren.Em.TemplateDescriptor, TemplateOutput>()
                .ForMember(d => d.Login, o => o.Ignore())
                .ForMember(d => d.CreatedAt, o => o.Ignore())
                .ForMember(d => d.UpdatedAt, o => o.Ignore())
            ;

            
            CreateMap<TemplateOutput, Ixraren.Em.TemplateListItem>()
                .ConvertUsing(src => new Ixraren.Em.TemplateListItem()
                {
                    Id = src.Id.ToString(),
                    SerialId = src.SerialId,
                    Name = src.Name,
                });
            
            // Unparsable text falls back instead of throwing: "abc" maps to Guid.Empty, and so
            // does null.
            CreateMap<string, Guid>()
                .ConvertUsing((x, y) =>
                    Guid.TryParse(x, out var result) ? result : Guid.Empty);
            
            CreateMap<Guid, string>()
                .ConvertUsing(x => x.ToString());
        }
    }
}
