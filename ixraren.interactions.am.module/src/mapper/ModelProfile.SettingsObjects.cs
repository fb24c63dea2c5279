/*
 * Configures AutoMapper conversions between the protobuf message types and the data-layer models
 * for timezones, people, departments, levels, regions, passage logs, biometrics, photos,
 * thumbnails and identifiers. It also turns list and stream requests into filter objects and maps
 * the include, sort, filter and page-token types. Most members are matched by name. Preconditions
 * skip null or default sources, so message fields keep their protobuf defaults and data models
 * keep the values their constructors set. Blob members pass through converter types, and creator
 * and changer members pass through value resolvers. The OnDay helper joins a date and a time of
 * day for shift intervals.
 */
using ixraren.data.am.module.models;
using Ixraren.Am;
using AutoMapper;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using DataModels = ixraren.data.am.module.models;

namespace ixraren.interactions.am.module.mapper;

/// <summary>
/// Mapping to/from am.proto objects and database models.
/// See: https://docs.automapper.org/en/stable/Conditional-mapping.html
/// See: https://docs.automapper.org/en/stable/Conventions.html
///      https://docs.automapper.org/en/stable/Understanding-your-mapping.html
/// </summary>
public partial class ModelProfile : Profile
{
    /// <summary>
    /// All maps are registered once, when the profile is constructed. AutoMapper reads them when
    /// the mapper configuration is built, so each pair is fixed from then on. The request maps
    /// further down resolve their nested Filter through the same configuration, so they rely on the
    /// other maps in this constructor being registered with it.
    /// </summary>
    public ModelProfile()
    {
        #region settings

        // Assigning either oneof member of the message clears the other, so only a schedule that
        // holds at least one interval is copied. An empty schedule would otherwise replace the one
        // set just before it.
        CreateMap<TimezoneOutput, TimezoneDescriptor>()
        .ForMember(x => x.WeeklySchedule, opt => opt.PreCondition(x => x.WeeklySchedule.Intervals.Length > 0))
        .ForMember(x => x.ShiftSchedule, opt => opt.PreCondition(x => x.ShiftSchedule.Intervals.Length > 0))
        .ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != default))
        .ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != default))
        .ForMember(x => x.WeeklySchedule, opt => opt.MapFrom(x => x.WeeklySchedule))
        .ForMember(x => x.ShiftSchedule, opt => opt.MapFrom(x => x.ShiftSchedule));

        // Reading a oneof member that is not the active case returns null from the generated
        // message. Each schedule is therefore copied only when ScheduleCase names it, and the
        // other schedule member stays as the new TimezoneOutput built it. Both timestamps are
        // ignored, so the message never overwrites the values the data model holds. A repeated
        // ForMember for the same member adds to that member's existing configuration, so each
        // PreCondition and its MapFrom apply together.
        CreateMap<TimezoneDescriptor, TimezoneOutput>()
        .ForMember(x => x.WeeklySchedule, opt => opt.PreCondition(x => x.ScheduleCase == TimezoneDescriptor.ScheduleOneofCase.WeeklySchedule))
        .ForMember(x => x.ShiftSchedule, opt => opt.PreCondition(x => x.ScheduleCase == TimezoneDescriptor.ScheduleOneofCase.ShiftSchedule))
        .ForMember(x => x.CreatedAt, opt => opt.Ignore())
        .ForMember(x => x.UpdatedAt, opt => opt.Ignore())
        .ForMember(x => x.WeeklySchedule, opt => opt.MapFrom(x => x.WeeklySchedule))
        .ForMember(x => x.ShiftSchedule, opt => opt.MapFrom(x => x.ShiftSchedule))
        .ConstructUsing(x => (new TimezoneOutput()));

        // The no-links message has no schedule rules here. Any schedule-like members would be
        // matched by name without the oneof guard. The two timestamps are copied only when they
        // differ from their type's default, which treats a default value as "not set".
        CreateMap<TimezoneOutput, TimezoneDescriptorNoLinks>()
            .ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != default))
            .ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != default))
        ;
        // On the message side a timestamp is a message, so default means null. An unset CreatedAt
        // or UpdatedAt leaves the constructed TimezoneOutput value in place and is not mapped from
        // a missing message.
        CreateMap<TimezoneDescriptorNoLinks, TimezoneOutput>()
            .ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != default))
            .ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != default))
            .ConstructUsing(x => (new TimezoneOutput()));

        // This pair maps by name alone with no guards, so every matched member is copied,
        // including default-valued ones.
        CreateMap<TimezoneIntervalOutput, IntervalDescriptor>();
        // An unset StartedAt or EndedAt message field compares equal to default, which is null. It
        // is skipped, so the data model keeps whatever value TimezoneIntervalOutput's constructor
        // gives it rather than a converted empty value.
        CreateMap<IntervalDescriptor, TimezoneIntervalOutput>()
            .ForMember(x => x.StartedAt, opt => opt.PreCondition(x => x.StartedAt != default))
            .ForMember(x => x.EndedAt, opt => opt.PreCondition(x => x.EndedAt != default))
            .ConstructUsing(x => (new TimezoneIntervalOutput()));

        // The start day of a shift is the date part of the stored start and end.
        CreateMap<TimezoneShiftworkIntervalOutput, ShiftIntervalDescriptor>()
            .ForMember(x => x.StartedDay, opt => opt.MapFrom(x => Google.Type.Date.FromDateTimeOffset(x.StartedAt)))
            .ReverseMap()
            .ForMember(x => x.StartedAt, opt => opt.MapFrom((s, d, m, c) => OnDay(s.StartedDay, s.StartedAt, c)))
            .ForMember(x => x.EndedAt, opt => opt.MapFrom((s, d, m, c) => OnDay(s.StartedDay, s.EndedAt, c)));

        #endregion

        #region person

        // Generated protobuf setters reject null for strings and messages, so every nullable
        // data-model member is checked before it is assigned. A null leaves the message field at
        // its default.
        CreateMap<PersonOutput, PersonDescriptor>()
            .ForMember(x => x.Address, opt => opt.PreCondition(x => x.Address != null))
            .ForMember(x => x.PhoneNumber, opt => opt.PreCondition(x => x.PhoneNumber != null))
            .ForMember(x => x.Email, opt => opt.PreCondition(x => x.Email != null))
            .ForMember(x => x.Type, opt => opt.PreCondition(x => x.Type != null))
            .ForMember(x => x.Document, opt => opt.PreCondition(x => x.Document != null))
            .ForMember(x => x.Comment, opt => opt.PreCondition(x => x.Comment != null))
            .ForMember(x => x.WhoCreated, opt => opt.PreCondition(x => x.WhoCreated != null))
            .ForMember(x => x.WhoChanged, opt => opt.PreCondition(x => x.WhoChanged != null))
            .ForMember(x => x.ExternalId, opt => opt.PreCondition(x => x.ExternalId != null))
            .ForMember(x => x.PersonnelNumber, opt => opt.PreCondition(x => x.PersonnelNumber != null))
            .ForMember(x => x.BeginTime, opt => opt.PreCondition(x => x.BeginTime != null))
            .ForMember(x => x.ExpiredTime, opt => opt.PreCondition(x => x.ExpiredTime != null))
            .ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != null))
            .ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != null))
            .ForMember(x => x.Address, opt => opt.PreCondition(x => x.Address != null))
            .ForMember(x => x.PhoneNumber, opt => opt.PreCondition(x => x.PhoneNumber != null))
            .ForMember(x => x.Email, opt => opt.PreCondition(x => x.Email != null))
            .ForMember(x => x.Photo, opt => opt.PreCondition(x => x.Photo != null))
            .ForMember(x => x.ExtendedParams, opt => opt.PreCondition(x => x.ExtendedParams != null));

        // WhoCreated and WhoChanged are computed by the resolver types and are not matched by
        // name. The timestamps and validity bounds are skipped when the message leaves them unset.
        // Photo is mapped only when the message carries one with a non-empty Blob. For example, a
        // Photo whose Blob is ByteString.Empty leaves PersonOutput.Photo as constructed.
        CreateMap<PersonDescriptor, PersonOutput>()
            .ForMember(x => x.WhoCreated, x => x.MapFrom<WhoCreatedValueResolver>())
            .ForMember(x => x.WhoChanged, x => x.MapFrom<WhoChangedValueResolver>())
            .ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != null))
            .ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != null))
            .ForMember(x => x.BeginTime, opt => opt.PreCondition(x => x.BeginTime != null))
            .ForMember(x => x.ExpiredTime, opt => opt.PreCondition(x => x.ExpiredTime != null))
            .ForMember(x => x.Photo, x => x.PreCondition(d => (d.Photo != null) && (!d.Photo.Blob.IsEmpty)))
            .ConstructUsing(w => new PersonOutput());
        // This map matches the one above but has no Photo rule, because the no-links message is
        // mapped by convention for its remaining members.
        CreateMap<PersonDescriptorNoLinks, PersonOutput>()
            .ForMember(x => x.WhoCreated, x => x.MapFrom<WhoCreatedValueResolver>())
            .ForMember(x => x.WhoChanged, x => x.MapFrom<WhoChangedValueResolver>())
            .ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != null))
            .ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != null))
            .ForMember(x => x.BeginTime, opt => opt.PreCondition(x => x.BeginTime != null))
            .ForMember(x => x.ExpiredTime, opt => opt.PreCondition(x => x.ExpiredTime != null))
            .ConstructUsing(w => new PersonOutput());
        // The same null guards as the full descriptor apply, because the target is also a protobuf
        // message.
        CreateMap<PersonOutput, PersonDescriptorNoLinks>()
            .ForMember(x => x.Address, opt => opt.PreCondition(x => x.Address != null))
            .ForMember(x => x.PhoneNumber, opt => opt.PreCondition(x => x.PhoneNumber != null))
            .ForMember(x => x.Email, opt => opt.PreCondition(x => x.Email != null))
            .ForMember(x => x.Type, opt => opt.PreCondition(x => x.Type != null))
            .ForMember(x => x.Document, opt => opt.PreCondition(x => x.Document != null))
            .ForMember(x => x.Comment, opt => opt.PreCondition(x => x.Comment != null))
            .ForMember(x => x.WhoCreated, opt => opt.PreCondition(x => x.WhoCreated != null))
            .ForMember(x => x.WhoChanged, opt => opt.PreCondition(x => x.WhoChanged != null))
            .ForMember(x => x.ExternalId, opt => opt.PreCondition(x => x.ExternalId != null))
            .ForMember(x => x.PersonnelNumber, opt => opt.PreCondition(x => x.PersonnelNumber != null))
            .ForMember(x => x.BeginTime, opt => opt.PreCondition(x => x.BeginTime != null))
            .ForMember(x => x.ExpiredTime, opt => opt.PreCondition(x => x.ExpiredTime != null))
            .ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != null))
            .ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != null));

        #endregion

        #region department

        // Department messages take the same creator and changer resolvers as people. An unset
        // CreatedAt or UpdatedAt message is skipped, so the data model keeps its constructed
        // timestamp values.
        CreateMap<DepartmentDescriptor, DepartmentOutput>()
            .ForMember(x => x.WhoCreated, x => x.MapFrom<WhoCreatedValueResolver>())
            .ForMember(x => x.WhoChanged, x => x.MapFrom<WhoChangedValueResolver>())
            .ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != null))
            .ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != null))
            .ConstructUsing(w => new DepartmentOutput());
        // The CreatedAt and UpdatedAt conditions return true for every source, so both timestamps
        // are mapped on each call. Only WhoChanged, WhoCreated and ExtendedParams are skipped when
        // they are null, which keeps null out of the generated message setters.
        CreateMap<DepartmentOutput, DepartmentDescriptor>()
            .ForMember(x => x.WhoChanged, opt => opt.PreCondition(x => x.WhoChanged != null))
            .ForMember(x => x.WhoCreated, opt => opt.PreCondition(x => x.WhoCreated != null))
            .ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => { var dummy = x.CreatedAt; return(true); }))
            .ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => { var dummy = x.UpdatedAt; return(true); }))
            .ForMember(x => x.ExtendedParams, opt => opt.PreCondition(x => x.ExtendedParams != null));

        // Unlike the full descriptor map, this one adds no timestamp guards. Every other matching
        // member, timestamps included, is copied by name as it stands.
        CreateMap<DepartmentDescriptorNoLinks, DepartmentOutput>()
            .ForMember(x => x.WhoCreated, x => x.MapFrom<WhoCreatedValueResolver>())
            .ForMember(x => x.WhoChanged, x => x.MapFrom<WhoChangedValueResolver>());
        // Only the two creator and changer strings are guarded against null here. Every other
        // matching member is assigned by name without a check.
        CreateMap<DepartmentOutput, DepartmentDescriptorNoLinks>()
            .ForMember(x => x.WhoChanged, opt => opt.PreCondition(x => x.WhoChanged != null))
            .ForMember(x => x.WhoCreated, opt => opt.PreCondition(x => x.WhoCreated != null));
        // ReverseMap also registers DepartmentNoLinksOutput to DepartmentDescriptorNoLinks with
        // the same member matching.
        CreateMap<DepartmentDescriptorNoLinks, DepartmentNoLinksOutput>().ReverseMap();

        #endregion

        #region level

        // These pairs map purely by member name in both directions, so a renamed field on either
        // side silently stops being copied.
        CreateMap<LevelOutput, AccessLevelDescriptor>().ReverseMap();
        // These schedule pairs carry out the MapFrom(WeeklySchedule) and MapFrom(ShiftSchedule)
        // rules in both timezone maps above. Each schedule's Intervals are converted element by
        // element through the registered interval map that matches the element types.
        CreateMap<WeeklyScheduleOutput, WeeklyScheduleDescriptor>().ReverseMap();
        CreateMap<ShiftScheduleOutput, ShiftScheduleDescriptor>().ReverseMap();
        // Access points, vehicles and PIN codes have no guards in either direction. A null string
        // on the data side reaches the generated message setter unchanged.
        CreateMap<AccessPointOutput, AccessPointDescriptor>().ReverseMap();
        CreateMap<VehicleOutput, VehicleDescriptor>().ReverseMap();
        CreateMap<PinCodeOutput, PinCodeDescriptor>().ReverseMap();
        // LevelOutput now maps to both AccessLevelDescriptor and AccessLevelDescriptorNoLinks. The
        // caller picks the result by the destination type it asks for.
        CreateMap<AccessLevelDescriptorNoLinks, LevelOutput>().ReverseMap();

        #endregion

        #region region

        // A region's Description is optional on the data side, so a null value is skipped and the
        // message keeps its default empty string.
        CreateMap<RegionOutput, RegionDescriptor>()
            .ForMember(x => x.Description, x => x.PreCondition(y => (y.Description != null)));
        // Proto3 string fields read as an empty string when they are unset. A region message
        // without a description therefore gives RegionOutput.Description as "" and not null.
        CreateMap<RegionDescriptor, RegionOutput>();
        // This applies the same Description guard as the full region descriptor, because the
        // no-links target is also a generated message.
        CreateMap<RegionOutput, RegionDescriptorNoLinks>()
            .ForMember(x => x.Description, x => x.PreCondition(y => (y.Description != null)));
        // As with the full descriptor, an unset Description arrives as an empty string.
        CreateMap<RegionDescriptorNoLinks, RegionOutput>();

        #endregion

        #region service

        // An unset PassageTime message is null and is skipped, so the data model keeps the
        // PassageTime that PassageLogOutput's constructor sets.
        CreateMap<Ixraren.Am.Internal.PassageLog, PassageLogOutput>()
            .ForMember(x => x.PassageTime, x => x.PreCondition(y => (y.PassageTime != null)))
            .ConstructUsing(w => new PassageLogOutput());
        // A PassageTime equal to its type's default counts as "not set". In that case the message
        // field stays empty and is not filled with a converted default value.
        CreateMap<PassageLogOutput, Ixraren.Am.Internal.PassageLog>()
            .ForMember(x => x.PassageTime, x => x.PreCondition(y => (y.PassageTime != default)));

        #endregion

        #region biometric Only

        // The second type argument of ConvertUsing names the source member type. Here the
        // data-side Blob is a byte[], and BytesBlobConverter produces the message value from it.
        // Validity bounds are optional and skipped when null.
        CreateMap<BiometricOutput, BiometricDescriptor>()
            .ForMember(x => x.BeginTime, c => c.PreCondition(p => p.BeginTime != null))
            .ForMember(x => x.ExpiredTime, c => c.PreCondition(p => p.ExpiredTime != null))
            .ForMember(x => x.Blob, x => x.ConvertUsing<converters.BytesBlobConverter, byte[]>())
            ;

        // In this direction the converter takes the message's ByteString Blob. CreatedAt and
        // UpdatedAt are ignored, so the message never sets the data model's timestamps.
        // ConstructUsing builds a fresh BiometricOutput for each mapping.
        CreateMap<BiometricDescriptor, BiometricOutput>()
            .ForMember(x => x.Blob, x => x.ConvertUsing<converters.BytesBlobConverter, ByteString>())
            .ForMember(x => x.CreatedAt, x => x.Ignore())
            .ForMember(x => x.UpdatedAt, x => x.Ignore())
            .ForMember(x => x.BeginTime, c => c.PreCondition(p => p.BeginTime != null))
            .ForMember(x => x.ExpiredTime, c => c.PreCondition(p => p.ExpiredTime != null))
            .ConstructUsing(x => (new BiometricOutput()));

        // NoLinks
        CreateMap<BiometricDescriptorNoLinks, BiometricOutput>()
            .ForMember(x => x.BeginTime, c => c.PreCondition(p => p.BeginTime != null))
            .ForMember(x => x.ExpiredTime, c => c.PreCondition(p => p.ExpiredTime != null))
            .ForMember(x => x.CreatedAt, c => c.PreCondition(p => p.CreatedAt != null))
            .ForMember(x => x.UpdatedAt, c => c.PreCondition(p => p.UpdatedAt != null));

        // The timestamp conditions return true for every source, so CreatedAt and UpdatedAt are
        // always copied. Only BeginTime and ExpiredTime are skipped when they are null.
        CreateMap<BiometricOutput, BiometricDescriptorNoLinks>()
            .ForMember(x => x.BeginTime, c => c.PreCondition(p => p.BeginTime != null))
            .ForMember(x => x.ExpiredTime, c => c.PreCondition(p => p.ExpiredTime != null))
            .ForMember(x => x.CreatedAt, c => c.PreCondition(p => { var dummy = p.CreatedAt; return (true); }))
            .ForMember(x => x.UpdatedAt, c => c.PreCondition(p => { var dummy = p.UpdatedAt; return (true); }));

        #endregion

        #region Photo Only

        // Photo bytes go through BlobConverter in both directions, so both maps must change
        // together.
        CreateMap<PhotoOutput, PhotoDescriptor>().ForMember(x => x.Blob, x => x.ConvertUsing<converters.BlobConverter, byte[]>());
        // The source member is the message's ByteString Blob. The same converter type turns it
        // back into the data model's byte array.
        CreateMap<PhotoDescriptor, PhotoOutput>().ForMember(x => x.Blob, x => x.ConvertUsing<converters.BlobConverter, ByteString>());

        #endregion

        #region Thumbnail Only

        // The thumbnail uses its own converter, BlobConverterEx, in both directions.
        CreateMap<ThumbnailOutput, ThumbnailDescriptor>().ForMember(x => x.Thumbnail, x => x.ConvertUsing<converters.BlobConverterEx, byte[]>());
        // The source is the message's ByteString Thumbnail, which BlobConverterEx turns into the
        // data-side byte array.
        CreateMap<ThumbnailDescriptor, ThumbnailOutput>().ForMember(x => x.Thumbnail, x => x.ConvertUsing<converters.BlobConverterEx, ByteString>());

        #endregion

        #region Biometrics

        // Request members are copied onto the filter options by name. A request field with no
        // same-named options member is not carried into the filter.
        CreateMap<ListBiometricsRequest, BiometricFilterOptions>();
        // The nested Filter is built by running the request through its own filter-options map via
        // the context mapper. That map must be registered in this profile, though its position in
        // the constructor does not matter. The other ListFilter members are matched by name from
        // the request.
        CreateMap<ListBiometricsRequest, ListFilter<BiometricFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<BiometricFilterOptions>(s)));

        // Stream requests reuse the same filter-options types as list requests, so both request
        // shapes must keep matching member names.
        CreateMap<StreamBiometricsRequest, BiometricFilterOptions>();
        // For example, mapping a StreamBiometricsRequest to ListFilter<BiometricFilterOptions>
        // runs this map. Its Filter member then calls back into the map just above for the same
        // request, so one request fills both the outer list members and the nested options.
        CreateMap<StreamBiometricsRequest, ListFilter<BiometricFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<BiometricFilterOptions>(s)));
        #endregion

        #region Department

        // Departments use the same two-step request pattern. The inner options map must stay
        // registered because the ListFilter map below asks the context mapper for it on each call.
        CreateMap<ListDepartmentsRequest, DepartmentFilterOptions>();
        CreateMap<ListDepartmentsRequest, ListFilter<DepartmentFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<DepartmentFilterOptions>(s)));

        // Stream requests for departments share the list request's filter-options type, so each
        // one needs its own name-matched options map.
        CreateMap<StreamDepartmentsRequest, DepartmentFilterOptions>();
        CreateMap<StreamDepartmentsRequest, ListFilter<DepartmentFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<DepartmentFilterOptions>(s)));

        #endregion

        #region Identifiers

        // Identifier requests produce IdentifierFilterOptions by name, and the paired ListFilter
        // map nests that result as Filter.
        CreateMap<ListIdentifiersRequest, IdentifierFilterOptions>();
        CreateMap<ListIdentifiersRequest, ListFilter<IdentifierFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<IdentifierFilterOptions>(s)));

        CreateMap<StreamIdentifiersRequest, IdentifierFilterOptions>();
        CreateMap<StreamIdentifiersRequest, ListFilter<IdentifierFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<IdentifierFilterOptions>(s)));

        #endregion

        #region People

        // People requests follow the same pattern. Every filterable request field must have a
        // same-named member on PersonFilterOptions to have any effect.
        CreateMap<ListPeopleRequest, PersonFilterOptions>();
        CreateMap<ListPeopleRequest, ListFilter<PersonFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PersonFilterOptions>(s)));

        CreateMap<StreamPeopleRequest, PersonFilterOptions>();
        CreateMap<StreamPeopleRequest, ListFilter<PersonFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PersonFilterOptions>(s)));

        #endregion

        #region Levels

        // For levels, the nested Filter is a new LevelFilterOptions instance built from the same
        // request object on each call.
        CreateMap<ListLevelsRequest, LevelFilterOptions>();
        CreateMap<ListLevelsRequest, ListFilter<LevelFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<LevelFilterOptions>(s)));

        CreateMap<StreamLevelsRequest, LevelFilterOptions>();
        CreateMap<StreamLevelsRequest, ListFilter<LevelFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<LevelFilterOptions>(s)));

        #endregion

        #region Photos

        // Photo list and stream requests both end up in PhotoFilterOptions through name matching.
        CreateMap<ListPhotosRequest, PhotoFilterOptions>();
        CreateMap<ListPhotosRequest, ListFilter<PhotoFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PhotoFilterOptions>(s)));

        CreateMap<StreamPhotosRequest, PhotoFilterOptions>();
        CreateMap<StreamPhotosRequest, ListFilter<PhotoFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PhotoFilterOptions>(s)));

        #endregion

        #region Vehicles

        // Vehicle requests map by name into VehicleFilterOptions, which the ListFilter maps then
        // nest as Filter.
        CreateMap<ListVehiclesRequest, VehicleFilterOptions>();
        CreateMap<ListVehiclesRequest, ListFilter<VehicleFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<VehicleFilterOptions>(s)));

        CreateMap<StreamVehiclesRequest, VehicleFilterOptions>();
        CreateMap<StreamVehiclesRequest, ListFilter<VehicleFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<VehicleFilterOptions>(s)));

        #endregion

        #region PinCodes

        // PIN code requests follow the same options-then-ListFilter pairing as the other entities.
        CreateMap<ListPinCodesRequest, PinCodeFilterOptions>();
        CreateMap<ListPinCodesRequest, ListFilter<PinCodeFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PinCodeFilterOptions>(s)));

        CreateMap<StreamPinCodesRequest, PinCodeFilterOptions>();
        CreateMap<StreamPinCodesRequest, ListFilter<PinCodeFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PinCodeFilterOptions>(s)));

        #endregion

        #region AccessPoints

        // Access point list and stream requests share AccessPointFilterOptions.
        CreateMap<ListAccessPointsRequest, AccessPointFilterOptions>();
        CreateMap<ListAccessPointsRequest, ListFilter<AccessPointFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<AccessPointFilterOptions>(s)));

        CreateMap<StreamAccessPointsRequest, AccessPointFilterOptions>();
        CreateMap<StreamAccessPointsRequest, ListFilter<AccessPointFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<AccessPointFilterOptions>(s)));

        #endregion

        #region Settings

        // Timezone, interval and shift-interval requests each have their own options type and
        // their own pair of maps.
        CreateMap<ListTimezonesRequest, TimezoneFilterOptions>();
        CreateMap<ListTimezonesRequest, ListFilter<TimezoneFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneFilterOptions>(s)));

        CreateMap<StreamTimezonesRequest, TimezoneFilterOptions>();
        CreateMap<StreamTimezonesRequest, ListFilter<TimezoneFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneFilterOptions>(s)));

        CreateMap<ListTimezoneIntervalsRequest, TimezoneIntervalFilterOptions>();
        CreateMap<ListTimezoneIntervalsRequest, ListFilter<TimezoneIntervalFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneIntervalFilterOptions>(s)));

        CreateMap<StreamTimezoneIntervalsRequest, TimezoneIntervalFilterOptions>();
        CreateMap<StreamTimezoneIntervalsRequest, ListFilter<TimezoneIntervalFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneIntervalFilterOptions>(s)));

        // The request type says Shift and the options type says Shiftwork. Only member names are
        // matched, so the differing type names do not matter.
        CreateMap<ListTimezoneShiftIntervalsRequest, TimezoneShiftworkIntervalFilterOptions>();
        CreateMap<ListTimezoneShiftIntervalsRequest, ListFilter<TimezoneShiftworkIntervalFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneShiftworkIntervalFilterOptions>(s)));

        CreateMap<StreamTimezoneShiftIntervalsRequest, TimezoneShiftworkIntervalFilterOptions>();
        CreateMap<StreamTimezoneShiftIntervalsRequest, ListFilter<TimezoneShiftworkIntervalFilterOptions>>()
            .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneShiftworkIntervalFilterOptions>(s)));
        #endregion

        #region region

        // Region requests produce RegionFilterOptions, which the ListFilter maps nest as Filter.
        CreateMap<ListRegionsRequest, RegionFilterOptions>();
        CreateMap<ListRegionsRequest, ListFilter<RegionFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<RegionFilterOptions>(s)));

        CreateMap<StreamRegionsRequest, RegionFilterOptions>();
        CreateMap<StreamRegionsRequest, ListFilter<RegionFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<RegionFilterOptions>(s)));

        #endregion

        #region properties

        // ReverseMap also allows mapping the filter options back into a ListCategoryRequest.
        CreateMap<ListCategoryRequest, PropertyCategoryFilterOptions>().ReverseMap();
        // The nested Filter comes from the forward half of the ReverseMap pair registered just
        // above.
        CreateMap<ListCategoryRequest, ListFilter<PropertyCategoryFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PropertyCategoryFilterOptions>(s)));

        // The request type says Scheme and the options type says Schema. Only member names are
        // matched, so the differing type names do not matter.
        CreateMap<ListPropertySchemeRequest, PropertySchemaFilterOptions>();
        CreateMap<ListPropertySchemeRequest, ListFilter<PropertySchemaFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PropertySchemaFilterOptions>(s)));

        // The target here is PropertyBindingFilterOutput rather than a FilterOptions type, and the
        // nested Filter below uses it too.
        CreateMap<ListPropertiesRequest, PropertyBindingFilterOutput>();
        // The ListFilter is generic over PropertyBindingFilterOutput. Its Filter is a separate
        // instance mapped from the same request.
        CreateMap<ListPropertiesRequest, ListFilter<PropertyBindingFilterOutput>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PropertyBindingFilterOutput>(s)));

        #endregion

        #region peopleinregion

        // Both region-person requests produce the same RegionPersonLinkFilterOptions, so a field
        // added to one request is filtered only if it also exists on the options type.
        CreateMap<ListPeopleInRegionRequest, RegionPersonLinkFilterOptions>();
        // For example, a ListPeopleInRegionRequest first fills the outer ListFilter by name. It
        // then yields a second, nested RegionPersonLinkFilterOptions through the map above.
        CreateMap<ListPeopleInRegionRequest, ListFilter<RegionPersonLinkFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<RegionPersonLinkFilterOptions>(s)));

        // ListPeopleRegionRequest fills the same options type, so both request shapes filter
        // through identical member names.
        CreateMap<ListPeopleRegionRequest, RegionPersonLinkFilterOptions>();
        CreateMap<ListPeopleRegionRequest, ListFilter<RegionPersonLinkFilterOptions>>()
                .ForMember(x => x.Filter, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<RegionPersonLinkFilterOptions>(s)));

        #endregion

        #region filters and sortings

        // filtering

        CreateMap<Ixraren.Am.BiometricFieldsInclude, DataModels.BiometricFieldsInclude>();
        // Include flags map by member name between the message and data-layer types. Each pair
        // must keep identical names for every flag.
        CreateMap<PeopleFieldsInclude, DataModels.PersonFieldsInclude>();
        // The department, level, timezone, identifier and region flag sets have the same type name
        // on both sides and are told apart only by namespace.
        CreateMap<Ixraren.Am.DepartmentFieldsInclude, DataModels.DepartmentFieldsInclude>();
        CreateMap<Ixraren.Am.LevelFieldsInclude, DataModels.LevelFieldsInclude>();
        CreateMap<Ixraren.Am.TimezoneFieldsInclude, DataModels.TimezoneFieldsInclude>();
        CreateMap<Ixraren.Am.IdentifierFieldsInclude, DataModels.IdentifierFieldsInclude>();
        CreateMap<Ixraren.Am.RegionFieldsInclude, DataModels.RegionFieldsInclude>();

        // grouping

        CreateMap<GroupSort, DataModels.Sorting>();
        // GroupSort and GroupFilter map to data-layer types with different names, so these pairs
        // have to be registered explicitly for nested members to find them.
        CreateMap<GroupFilter, DataModels.Filter>();

        // With explicit type maps, nested members of these constraint types are converted through
        // whichever registered pair matches their types. AutoMapper reports a missing type map
        // when a nested pair is not registered.
        CreateMap<Ixraren.Am.SortingConstraint, DataModels.SortingConstraint>();
        CreateMap<Ixraren.Am.GroupStringConstraint, DataModels.GroupStringConstraint>();
        // The message side is singular and the data side plural, so these two pairs must stay
        // registered explicitly.
        CreateMap<StringConstraint, DataModels.StringConstraints>();
        CreateMap<Ixraren.Am.GroupNumericConstraint, DataModels.GroupNumericConstraint>();
        CreateMap<NumericConstraint, DataModels.NumericConstraints>();
        // FilterConstraint maps by member name to the data-layer type of the same name.
        CreateMap<Ixraren.Am.FilterConstraint, DataModels.FilterConstraint>();

        // pagination

        CreateMap<Ixraren.Am.PageToken, DataModels.PageToken>();

        #endregion

        #region Identifiers

        // Validity bounds are optional, and an absent bound leaves the target member unset in both
        // directions.
        CreateMap<IdentifierDescriptor, IdentifierOutput>()
            .ForMember(x => x.BeginTime, c => c.PreCondition(p => p.BeginTime != null))
            .ForMember(x => x.ExpiredTime, c => c.PreCondition(p => p.ExpiredTime != null));

        // A null BeginTime or ExpiredTime on the data side is skipped, so the message's optional
        // bound stays unset instead of receiving a converted null.
        CreateMap<IdentifierOutput, IdentifierDescriptor>()
            .ForMember(x => x.BeginTime, c => c.PreCondition(p => p.BeginTime != null))
            .ForMember(x => x.ExpiredTime, c => c.PreCondition(p => p.ExpiredTime != null));

        // ReverseMap registers IdentifierCard to Identifier as well; an unset card type (an id-only
        // row, as deletes return) reads as 0.
        CreateMap<Identifier, IdentifierCard>().ReverseMap()
            .ForMember(x => x.Type, opt => opt.MapFrom((s, d) => int.TryParse(s.Type, out var type) ? type : 0));

        // No links options
        CreateMap<IdentifierDescriptorNoLinks, IdentifierOutput>()
        .ForMember(x => x.BeginTime, c => c.PreCondition(p => p.BeginTime != null))
        .ForMember(x => x.ExpiredTime, c => c.PreCondition(p => p.ExpiredTime != null));

        // The no-links message takes the same optional-bound rules as the full descriptor.
        CreateMap<IdentifierOutput, IdentifierDescriptorNoLinks>()
            .ForMember(x => x.BeginTime, c => c.PreCondition(p => p.BeginTime != null))
            .ForMember(x => x.ExpiredTime, c => c.PreCondition(p => p.ExpiredTime != null));
        #endregion
    }

    /// <summary>
    /// This helper is used only by the reverse shift-interval map. It builds EndedAt as well as
    /// StartedAt on StartedDay. With no day, the time is mapped straight to a DateTimeOffset, which
    /// needs a TimeOfDay-to-DateTimeOffset map in the configuration. Otherwise the time becomes a
    /// TimeSpan that is added to the day's midnight. For example, a TimeOfDay of 8:30:00 gives
    /// TimeSpan 08:30, so the result is that day at 08:30.
    /// </summary>
    private static DateTimeOffset OnDay(Google.Type.Date? day, Google.Type.TimeOfDay time, ResolutionContext context) =>
        day == null ? context.Mapper.Map<DateTimeOffset>(time) : day.ToDateTimeOffset() + context.Mapper.Map<TimeSpan>(time);
}
