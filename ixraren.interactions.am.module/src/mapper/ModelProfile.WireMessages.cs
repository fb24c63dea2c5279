/*
 * Registers AutoMapper maps between the module's descriptor models and the output messages for
 * identifiers, biometrics, persons, departments, regions and passage logs, mostly in both
 * directions. Most members map by matching names, and the ForMember calls only add PreCondition
 * guards or custom resolvers on top of that. When a PreCondition is false, AutoMapper skips that
 * member, so the destination keeps the value it already had instead of receiving null. These maps
 * are used only once this profile is added to an AutoMapper configuration.
 */
using Ixraren.Am;
using Ixraren.Am.Internal.Common;
using Ixraren.Am.PassageProcessing;
using Ixraren.Contracts.Attendance;
using ixraren.data.am.module.models;
using ixraren.interactions.am.module.mapper.converters;
using AutoMapper;
using Google.Protobuf.WellKnownTypes;
using DataIdentifierType = ixraren.data.am.module.models.IdentifierType;
using DataPassageMode = ixraren.data.am.module.models.PassageMode;
using ProtoIdentifierType = Ixraren.Am.IdentifierType;
using ProtoPassageMode = Ixraren.Am.Internal.PassageMode;

namespace ixraren.interactions.am.module.mapper;

public partial class ModelProfile : Profile
{
    public ModelProfile()
    {
        // Identifier descriptors, with or without links, map both ways to IdentifierOutput with
        // the same guard. BeginTime and ExpiredTime are copied only when set, so a missing
        // validity bound stays unset on the target rather than being written as null.
        CreateMap<IdentifierDescriptor, IdentifierOutput>()
            .ForMember(dst => dst.BeginTime, m => m.PreCondition(p => p.BeginTime != null))
            .ForMember(dst => dst.ExpiredTime, m => m.PreCondition(p => p.ExpiredTime != null));

        CreateMap<IdentifierOutput, IdentifierDescriptor>()
            .ForMember(dst => dst.BeginTime, m => m.PreCondition(p => p.BeginTime != null))
            .ForMember(dst => dst.ExpiredTime, m => m.PreCondition(p => p.ExpiredTime != null));

        CreateMap<IdentifierDescriptorNoLinks, IdentifierOutput>()
            .ForMember(dst => dst.BeginTime, m => m.PreCondition(p => p.BeginTime != null))
            .ForMember(dst => dst.ExpiredTime, m => m.PreCondition(p => p.ExpiredTime != null));

        CreateMap<IdentifierOutput, IdentifierDescriptorNoLinks>()
            .ForMember(dst => dst.BeginTime, m => m.PreCondition(p => p.BeginTime != null))
            .ForMember(dst => dst.ExpiredTime, m => m.PreCondition(p => p.ExpiredTime != null));

        // Biometric maps guard the audit timestamps CreatedAt and UpdatedAt as well as the
        // validity window, and copy every other member by name.
        CreateMap<BiometricDescriptorNoLinks, BiometricOutput>()
            .ForMember(dst => dst.BeginTime, m => m.PreCondition(p => p.BeginTime != null))
            .ForMember(dst => dst.ExpiredTime, m => m.PreCondition(p => p.ExpiredTime != null))
            .ForMember(dst => dst.CreatedAt, m => m.PreCondition(p => p.CreatedAt != null))
            .ForMember(dst => dst.UpdatedAt, m => m.PreCondition(p => p.UpdatedAt != null));

        CreateMap<BiometricOutput, BiometricDescriptorNoLinks>()
            .ForMember(dst => dst.BeginTime, m => m.PreCondition(p => p.BeginTime != null))
            .ForMember(dst => dst.ExpiredTime, m => m.PreCondition(p => p.ExpiredTime != null))
            .ForMember(dst => dst.CreatedAt, m => m.PreCondition(p => p.CreatedAt != null))
            .ForMember(dst => dst.UpdatedAt, m => m.PreCondition(p => p.UpdatedAt != null));

        // WhoChanged and WhoCreated come from WhoChangedValueResolver and WhoCreatedValueResolver
        // instead of the same-named source members. The four timestamps are copied only when not
        // null.
        CreateMap<PersonDescriptorNoLinks, PersonOutput>()
            .ForMember(dst => dst.WhoChanged, opt => opt.MapFrom<WhoChangedValueResolver>())
            .ForMember(dst => dst.WhoCreated, opt => opt.MapFrom<WhoCreatedValueResolver>())
            .ForMember(dst => dst.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != null))
            .ForMember(dst => dst.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != null))
            .ForMember(dst => dst.BeginTime, opt => opt.PreCondition(x => x.BeginTime != null))
            .ForMember(dst => dst.ExpiredTime, opt => opt.PreCondition(x => x.ExpiredTime != null));

        // The reverse person map guards each optional text, reference and time member on its own.
        // For example, an output with Email null and Comment set copies Comment but leaves Email
        // as the descriptor already had it.
        CreateMap<PersonOutput, PersonDescriptorNoLinks>()
            .ForMember(dst => dst.Address, opt => opt.PreCondition(x => x.Address != null))
            .ForMember(dst => dst.PhoneNumber, opt => opt.PreCondition(x => x.PhoneNumber != null))
            .ForMember(dst => dst.Email, opt => opt.PreCondition(x => x.Email != null))
            .ForMember(dst => dst.Type, opt => opt.PreCondition(x => x.Type != null))
            .ForMember(dst => dst.Document, opt => opt.PreCondition(x => x.Document != null))
            .ForMember(dst => dst.Comment, opt => opt.PreCondition(x => x.Comment != null))
            .ForMember(dst => dst.WhoCreated, opt => opt.PreCondition(x => x.WhoCreated != null))
            .ForMember(dst => dst.WhoChanged, opt => opt.PreCondition(x => x.WhoChanged != null))
            .ForMember(dst => dst.ExternalId, opt => opt.PreCondition(x => x.ExternalId != null))
            .ForMember(dst => dst.PersonnelNumber, opt => opt.PreCondition(x => x.PersonnelNumber != null))
            .ForMember(dst => dst.BeginTime, opt => opt.PreCondition(x => x.BeginTime != null))
            .ForMember(dst => dst.ExpiredTime, opt => opt.PreCondition(x => x.ExpiredTime != null))
            .ForMember(dst => dst.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != null))
            .ForMember(dst => dst.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != null));

        // Department timestamps are not guarded here. Only the audit fields are handled specially:
        // resolved going forward and null-guarded going back.
        CreateMap<DepartmentDescriptorNoLinks, DepartmentOutput>()
            .ForMember(dst => dst.WhoChanged, opt => opt.MapFrom<WhoChangedValueResolver>())
            .ForMember(dst => dst.WhoCreated, opt => opt.MapFrom<WhoCreatedValueResolver>());

        CreateMap<DepartmentOutput, DepartmentDescriptorNoLinks>()
            .ForMember(dst => dst.WhoChanged, opt => opt.PreCondition(x => x.WhoChanged != null))
            .ForMember(dst => dst.WhoCreated, opt => opt.PreCondition(x => x.WhoCreated != null));

        // Regions map only from RegionOutput to the descriptors, and Description is skipped when
        // null.
        CreateMap<RegionOutput, RegionDescriptor>()
            .ForMember(dst => dst.Description, opt => opt.PreCondition(x => x.Description != null));

        CreateMap<RegionOutput, RegionDescriptorNoLinks>()
            .ForMember(dst => dst.Description, opt => opt.PreCondition(x => x.Description != null));

        // ReverseMap adds the map from PassageLogOutput back to PassageLog, and the ForMember
        // after it configures only that reversed map. There PassageTime is skipped when it equals
        // its type's default, not when null as in the forward direction.
        CreateMap<Ixraren.Am.Internal.PassageLog, PassageLogOutput>()
            .ForMember(dst => dst.PassageTime, m => m.PreCondition(p => p.PassageTime != null))
            .ReverseMap()
            .ForMember(dst => dst.PassageTime, m => m.PreCondition(p => p.PassageTime != default));
    }
}
