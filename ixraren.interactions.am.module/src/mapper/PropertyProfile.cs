/*
 * Registers the AutoMapper maps between the gRPC descriptors and the module's property models,
 * wiring in the value, constraint, entry type and Whois resolvers where a member needs conversion.
 * On the model side, values and constraints are kept as JSON text; on the descriptor side they are
 * protobuf oneofs. Schema and entry models reach a PropertyDescriptor only by first being mapped
 * to PropertySchemeOutput.
 */
using AutoMapper;
using ixraren.data.am.module.models;
using System.Linq.Expressions;

namespace ixraren.interactions.am.module.mapper;

public class PropertyProfile : Profile
{
    public PropertyProfile()
    {
        // PropertyId is null when the value's scheme was not loaded; protobuf takes no null.
        CreateMap<EntryPropertyOutput, Ixraren.Am.PropertyValueDescriptor>()
            .ForMember(x => x.Id, opt => { opt.PreCondition(x => x.PropertyId != null); opt.MapFrom(x => x.PropertyId); })
            .AfterMap<ValueProcessor>();

        // Whois is not read from the source but taken from the login of the current gRPC session.
        // Value is the JSON text of whichever value case is set, or null when none is.
        CreateMap<Ixraren.Am.PropertyValueDescriptor, EntryPropertyOutput>()
            .ForMember(x => x.Whois, opt => opt.MapFrom<WhoIsValueResolver>())
            .ForMember(x => x.Value, opt => opt.MapFrom<ValueProcessor>());

        // Id and PropertySchemeId swap between the two sides: the descriptor's Id is the model's
        // PropertyId. After the members are copied, ValueProcessor fills the value oneof from
        // DefaultValue and then ConstraintsProcessor fills the constraint oneof. The not-null
        // condition keeps null strings away from the protobuf setters.
        CreateMap<PropertySchemeOutput, Ixraren.Am.PropertyDescriptor>()
            .ForMember(x => x.Id, opt => opt.MapFrom(x => x.PropertyId))
            .ForMember(x => x.PropertySchemeId, opt => opt.MapFrom(x => x.Id))
            .ForMember(x => x.Name, opt => opt.MapFrom(x => x.FriendlyName))
            .AfterMap<ValueProcessor>()
            .AfterMap<ConstraintsProcessor>()
            .ForAllMembers(opt => opt.Condition((src, dst, srcMember) => srcMember != null));

        // The condition skips null resolved source members, so unset default values and constraints
        // leave existing destination fields intact on update mapping.
        CreateMap<Ixraren.Am.PropertyDescriptor, PropertySchemeOutput>()
            .ForMember(x => x.PropertyId, opt => opt.MapFrom(x => x.Id))
            .ForMember(x => x.Id, opt => opt.MapFrom(x => x.PropertySchemeId))
            .ForMember(x => x.FriendlyName, opt => opt.MapFrom(x => x.Name))
            .ForMember(x => x.Constraint, opt => opt.MapFrom<ConstraintsProcessor>())
            .ForMember(x => x.DefaultValue, opt => opt.MapFrom<ValueProcessor>())
            .ForMember(x => x.EntryType, opt => opt.MapFrom<EntryTypeResolver>())
            .ForAllMembers(opt => opt.Condition((src, dst, srcMember) => srcMember != null));

        // Maps in both directions, pairing members by matching names.
        CreateMap<Ixraren.Am.PropertyCategoryDescriptor, PropertyCategoryOutput>().ReverseMap();

        // The schemes of each entity kind (PropertySchemaOutput) and the values of entries map
        // through PropertySchemeOutput, which holds the value and constraint conversions.
        CreateMap<PropertySchemeOutput, PropertySchemaOutput>();
        CreateMap<PropertySchemaOutput, PropertySchemeOutput>();
        // An entry's Value becomes the scheme's DefaultValue and its PropertySchemaId becomes the
        // scheme Id. The entry can then go through the scheme-to-descriptor map and land its value
        // in the descriptor's value oneof.
        CreateMap<EntryPropertyOutput, PropertySchemeOutput>()
            .ForMember(x => x.Id, opt => opt.MapFrom(x => x.PropertySchemaId))
            .ForMember(x => x.DefaultValue, opt => opt.MapFrom(x => x.Value));
        // Maps in two hops through PropertySchemeOutput so that the conversions registered there
        // apply. The destination argument is not used, so each call returns a new object.
        CreateMap<Ixraren.Am.PropertyDescriptor, PropertySchemaOutput>()
            .ConvertUsing((s, d, c) => c.Mapper.Map<PropertySchemaOutput>(c.Mapper.Map<PropertySchemeOutput>(s)));
        CreateMap<PropertySchemaOutput, Ixraren.Am.PropertyDescriptor>()
            .ConvertUsing((s, d, c) => c.Mapper.Map<Ixraren.Am.PropertyDescriptor>(c.Mapper.Map<PropertySchemeOutput>(s)));
        CreateMap<EntryPropertyOutput, Ixraren.Am.PropertyDescriptor>()
            .ConvertUsing((s, d, c) => c.Mapper.Map<Ixraren.Am.PropertyDescriptor>(c.Mapper.Map<PropertySchemeOutput>(s)));
  }
}
