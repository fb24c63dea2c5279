/*
 * Registers AutoMapper maps that turn incoming list and stream requests into generic ListFilter
 * objects, plus one map from TranslationInfo to the model Translation. Each request map fills the
 * filter's Options by running a second, nested map from the same request object into the matching
 * options type, using the mapper carried by the resolution context. So each request is read twice:
 * once by name-matching into the ListFilter's own members, and once into its options type. Every
 * nested map needs its own request-to-options map in the same configuration, or the call fails at
 * mapping time.
 */
using ixraren.data.am.module.models;
using Ixraren.Am;
using AutoMapper;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace ixraren.interactions.am.module.mapper;

public partial class ModelProfile : Profile
{
	/// <summary>
	/// Adds these maps to the partial ModelProfile when the profile is built, so they are known to
	/// any mapper configured with this profile.
	/// </summary>
	public ModelProfile()
	{
		// Key and Value are never filled from TranslationInfo; they keep whatever the new
		// Translation holds. Ignoring them also keeps configuration validation from reporting them
		// as unmapped. Other members match by name.
		CreateMap<TranslationInfo, ixraren.data.am.module.models.Translation>()
			.ForMember(x => x.Key, x => x.Ignore())
			.ForMember(x => x.Value, x => x.Ignore());
		// For a StreamDepartmentsRequest s, c.Mapper.Map<DepartmentFilterOptions>(s) builds a
		// fresh options object from all of s, and that object becomes d.Options. The other
		// ListFilter members come from s by AutoMapper's default name matching. The maps below
		// repeat this pattern with other types.
		CreateMap<StreamDepartmentsRequest, ListFilter<DepartmentFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<DepartmentFilterOptions>(s)));
		// List and Stream variants of a request share one options type, so each request needs its
		// own map into that options type.
		CreateMap<ListIdentifiersRequest, ListFilter<IdentifierFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<IdentifierFilterOptions>(s)));
		CreateMap<StreamIdentifiersRequest, ListFilter<IdentifierFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<IdentifierFilterOptions>(s)));
		CreateMap<ListPeopleRequest, ListFilter<PersonFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PersonFilterOptions>(s)));
		CreateMap<StreamPeopleRequest, ListFilter<PersonFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PersonFilterOptions>(s)));
		CreateMap<ListLevelsRequest, ListFilter<LevelFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<LevelFilterOptions>(s)));
		CreateMap<StreamLevelsRequest, ListFilter<LevelFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<LevelFilterOptions>(s)));
		CreateMap<ListPhotosRequest, ListFilter<PhotoFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PhotoFilterOptions>(s)));
		CreateMap<StreamPhotosRequest, ListFilter<PhotoFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PhotoFilterOptions>(s)));
		CreateMap<ListVehiclesRequest, ListFilter<VehicleFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<VehicleFilterOptions>(s)));
		CreateMap<StreamVehiclesRequest, ListFilter<VehicleFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<VehicleFilterOptions>(s)));
		CreateMap<ListPinCodesRequest, ListFilter<PinCodeFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PinCodeFilterOptions>(s)));
		CreateMap<StreamPinCodesRequest, ListFilter<PinCodeFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PinCodeFilterOptions>(s)));
		CreateMap<ListAccessPointsRequest, ListFilter<AccessPointFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<AccessPointFilterOptions>(s)));
		CreateMap<StreamAccessPointsRequest, ListFilter<AccessPointFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<AccessPointFilterOptions>(s)));
		CreateMap<ListTimezonesRequest, ListFilter<TimezoneFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneFilterOptions>(s)));
		CreateMap<StreamTimezonesRequest, ListFilter<TimezoneFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneFilterOptions>(s)));
		CreateMap<ListTimezoneIntervalsRequest, ListFilter<TimezoneIntervalFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneIntervalFilterOptions>(s)));
		CreateMap<StreamTimezoneIntervalsRequest, ListFilter<TimezoneIntervalFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneIntervalFilterOptions>(s)));
		CreateMap<ListTimezoneShiftIntervalsRequest, ListFilter<TimezoneShiftworkIntervalFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneShiftworkIntervalFilterOptions>(s)));
		CreateMap<StreamTimezoneShiftIntervalsRequest, ListFilter<TimezoneShiftworkIntervalFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<TimezoneShiftworkIntervalFilterOptions>(s)));
		CreateMap<ListRegionsRequest, ListFilter<RegionFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<RegionFilterOptions>(s)));
		CreateMap<StreamRegionsRequest, ListFilter<RegionFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<RegionFilterOptions>(s)));
		// Property category and scheme requests have only a List variant here; no Stream map
		// exists for them in this constructor.
		CreateMap<ListCategoryRequest, ListFilter<PropertyCategoryFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PropertyCategoryFilterOptions>(s)));
		CreateMap<ListPropertySchemeRequest, ListFilter<PropertySchemaFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PropertySchemaFilterOptions>(s)));
		// Here the options type is PropertyBindingFilterOutput, not a FilterOptions type; the
		// nested map must target that exact type.
		CreateMap<ListPropertiesRequest, ListFilter<PropertyBindingFilterOutput>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<PropertyBindingFilterOutput>(s)));
		// Two different requests, this one and ListPeopleRegionRequest below, both produce a
		// ListFilter of RegionPersonLinkFilterOptions. Each one still needs its own map into that
		// options type.
		CreateMap<ListPeopleInRegionRequest, ListFilter<RegionPersonLinkFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<RegionPersonLinkFilterOptions>(s)));
		CreateMap<ListPeopleRegionRequest, ListFilter<RegionPersonLinkFilterOptions>>()
			.ForMember(d => d.Options, x => x.MapFrom((s, d, m, c) => c.Mapper.Map<RegionPersonLinkFilterOptions>(s)));
	}
}
