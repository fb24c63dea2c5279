/*
 * Registers AutoMapper maps that copy data between the Output models and the Descriptor message
 * types in both directions, and that turn List and Stream request messages into ListFilter
 * wrappers. Most member maps pair a PreCondition with a MapFrom, so a null source member is
 * skipped and the destination member keeps the value it had when the mapper created it. The filter
 * maps call back into the mapper through the resolution context, so each request object is mapped
 * twice: once into the ListFilter and once into its FilterOptions. All of this runs when the
 * profile is loaded into a mapper configuration.
 */
using ixraren.boilerplate.common;
using ixraren.data.am.module.models;
using Ixraren.Am;
using Ixraren.Am.Internal;
using AutoMapper;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using Google.Type;
using Grpc.Core;
using System.Linq.Expressions;
using Type = System.Type;

namespace ixraren.interactions.am.module.mapper;

public partial class ModelProfile : Profile
{
	/// <summary>
	/// AutoMapper reads every CreateMap call here when the configuration is built, and all maps are
	/// registered before any of them is used, so their order in the constructor does not matter.
	/// Members not named in a ForMember call are still filled by AutoMapper's own name matching.
	/// </summary>
	public ModelProfile()
	{
		// WorkShifts on the source and WorkShift on the destination differ in name, so that member
		// needs the explicit MapFrom to be copied at all. WorkWeek, WorkShift and ActiveSince are
		// each converted through whatever map the configuration holds for their own types.
		CreateMap<TimezoneOutput, TimezoneDescriptor>()
			.ForMember(d => d.WorkWeek, opts => { opts.PreCondition(q => q.WorkWeek is not null); opts.MapFrom(s => s.WorkWeek); })
			.ForMember(d => d.WorkShift, opts => { opts.PreCondition(q => q.WorkShifts is not null); opts.MapFrom(s => s.WorkShifts); })
			.ForMember(d => d.ActiveSince, opts => { opts.PreCondition(q => q.ActiveSince is not null); opts.MapFrom(s => s.ActiveSince); });

		// Only ActiveSince is configured here; every other member of the NoLinks descriptor is
		// filled by name matching alone.
		CreateMap<TimezoneOutput, TimezoneDescriptorNoLinks>()
			.ForMember(d => d.ActiveSince, opts => { opts.PreCondition(q => q.ActiveSince is not null); opts.MapFrom(s => s.ActiveSince); });

		// ActiveSince has no PreCondition in this direction, unlike the NoLinks map below. A null
		// ActiveSince on the descriptor is therefore passed to the member mapping rather than
		// skipped.
		CreateMap<TimezoneDescriptor, TimezoneOutput>()
			.ForMember(d => d.WorkWeek, opts => { opts.PreCondition(q => q.WorkWeek is not null); opts.MapFrom(s => s.WorkWeek); })
			.ForMember(d => d.WorkShifts, opts => { opts.PreCondition(q => q.WorkShift is not null); opts.MapFrom(s => s.WorkShift); })
			.ForMember(d => d.ActiveSince, opts => opts.MapFrom(s => s.ActiveSince));

		// The ActiveSince guard here leaves the output's ActiveSince untouched when the descriptor
		// carries none.
		CreateMap<TimezoneDescriptorNoLinks, TimezoneOutput>()
			.ForMember(d => d.ActiveSince, opts => { opts.PreCondition(q => q.ActiveSince is not null); opts.MapFrom(s => s.ActiveSince); });



		// Start and End go through ToTimeSpan. The guards keep that call from running on a null
		// value, so an interval sent with only one bound still maps, and the missing bound stays
		// at its default.
		CreateMap<IntervalDescriptor, TimezoneIntervalOutput>()
			.ForMember(d => d.Start, opts => { opts.PreCondition(q => q.Start is not null); opts.MapFrom(s => s.Start.ToTimeSpan()); })
			.ForMember(d => d.End, opts => { opts.PreCondition(q => q.End is not null); opts.MapFrom(s => s.End.ToTimeSpan()); });



		// Every member in this map is guarded, so a person with, for example, no Email or Photo
		// still maps, and those destination members keep their initial values. Version, Photo and
		// PropertyValues are nested values that depend on maps for their own types.
		CreateMap<PersonOutput, PersonDescriptor>()
			.ForMember(d => d.PersonName, opts => { opts.PreCondition(q => q.PersonName is not null); opts.MapFrom(s => s.PersonName); })
			.ForMember(d => d.PersonSurname, opts => { opts.PreCondition(q => q.PersonSurname is not null); opts.MapFrom(s => s.PersonSurname); })
			.ForMember(d => d.PersonMidname, opts => { opts.PreCondition(q => q.PersonMidname is not null); opts.MapFrom(s => s.PersonMidname); })
			.ForMember(d => d.Type, opts => { opts.PreCondition(q => q.Type is not null); opts.MapFrom(s => s.Type); })
			.ForMember(d => d.Job, opts => { opts.PreCondition(q => q.Job is not null); opts.MapFrom(s => s.Job); })
			.ForMember(d => d.Phone, opts => { opts.PreCondition(q => q.Phone is not null); opts.MapFrom(s => s.Phone); })
			.ForMember(d => d.Email, opts => { opts.PreCondition(q => q.Email is not null); opts.MapFrom(s => s.Email); })
			.ForMember(d => d.Extra, opts => { opts.PreCondition(q => q.Extra is not null); opts.MapFrom(s => s.Extra); })
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); })
			.ForMember(d => d.DepartmentId, opts => { opts.PreCondition(q => q.DepartmentId is not null); opts.MapFrom(s => s.DepartmentId); })
			.ForMember(d => d.TimezoneId, opts => { opts.PreCondition(q => q.TimezoneId is not null); opts.MapFrom(s => s.TimezoneId); })
			.ForMember(d => d.Version, opts => { opts.PreCondition(q => q.Version is not null); opts.MapFrom(s => s.Version); })
			.ForMember(d => d.Photo, opts => { opts.PreCondition(q => q.Photo is not null); opts.MapFrom(s => s.Photo); })
			.ForMember(d => d.PropertyValues, opts => { opts.PreCondition(q => q.PropertyValues is not null); opts.MapFrom(s => s.PropertyValues); });

		// PersonName and PersonSurname are assigned with no guard, so they are always written,
		// even when null. PersonMidname, Email, Phone and the other members not listed are filled
		// only by name matching, without a null check.
		CreateMap<PersonDescriptor, PersonOutput>()
			.ForMember(d => d.PersonName, opts => opts.MapFrom(s => s.PersonName))
			.ForMember(d => d.PersonSurname, opts => opts.MapFrom(s => s.PersonSurname))
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); })
			.ForMember(d => d.DepartmentId, opts => { opts.PreCondition(q => q.DepartmentId is not null); opts.MapFrom(s => s.DepartmentId); })
			.ForMember(d => d.TimezoneId, opts => { opts.PreCondition(q => q.TimezoneId is not null); opts.MapFrom(s => s.TimezoneId); })
			.ForMember(d => d.Photo, opts => { opts.PreCondition(q => q.Photo is not null); opts.MapFrom(s => s.Photo); });



		// Name, code, version and property values are each copied only when present on the output
		// model.
		CreateMap<DepartmentOutput, DepartmentDescriptor>()
			.ForMember(d => d.DepartmentName, opts => { opts.PreCondition(q => q.DepartmentName is not null); opts.MapFrom(s => s.DepartmentName); })
			.ForMember(d => d.DepartmentCode, opts => { opts.PreCondition(q => q.DepartmentCode is not null); opts.MapFrom(s => s.DepartmentCode); })
			.ForMember(d => d.Version, opts => { opts.PreCondition(q => q.Version is not null); opts.MapFrom(s => s.Version); })
			.ForMember(d => d.PropertyValues, opts => { opts.PreCondition(q => q.PropertyValues is not null); opts.MapFrom(s => s.PropertyValues); });

		// DepartmentName and DepartmentCode are written unconditionally, and only Version is
		// guarded. PropertyValues is not named here, so it depends on name matching.
		CreateMap<DepartmentDescriptor, DepartmentOutput>()
			.ForMember(d => d.DepartmentName, opts => opts.MapFrom(s => s.DepartmentName))
			.ForMember(d => d.DepartmentCode, opts => opts.MapFrom(s => s.DepartmentCode))
			.ForMember(d => d.Version, opts => { opts.PreCondition(q => q.Version is not null); opts.MapFrom(s => s.Version); });



		// TemplateData is copied without a guard. The ActiveFrom and ActiveUntil validity bounds
		// are copied only when set.
		CreateMap<BiometricOutput, BiometricDescriptor>()
			.ForMember(d => d.TemplateData, opts => opts.MapFrom(s => s.TemplateData))
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); });

		// CaptureTimestamp is mapped with no guard in this direction, while the NoLinks map below
		// guards it. A descriptor without a timestamp therefore reaches the member mapping with a
		// null value.
		CreateMap<BiometricDescriptor, BiometricOutput>()
			.ForMember(d => d.TemplateData, opts => opts.MapFrom(s => s.TemplateData))
			.ForMember(d => d.CaptureTimestamp, opts => opts.MapFrom(s => s.CaptureTimestamp))
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); });



		// ImageData is the only member configured. Its source and destination share a name, so the
		// explicit MapFrom gives the same pairing that name matching would.
		CreateMap<PhotoOutput, PhotoDescriptor>()
			.ForMember(d => d.ImageData, opts => opts.MapFrom(s => s.ImageData));

		// This is the reverse of the photo map above. Any conversion between the two ImageData
		// types depends on a converter that the configuration already knows.
		CreateMap<PhotoDescriptor, PhotoOutput>()
			.ForMember(d => d.ImageData, opts => opts.MapFrom(s => s.ImageData));



		// Thumbnails follow the same single-member pattern as photos.
		CreateMap<ThumbnailOutput, ThumbnailDescriptor>()
			.ForMember(d => d.ImageData, opts => opts.MapFrom(s => s.ImageData));

		// This is the reverse thumbnail map, again configuring only ImageData.
		CreateMap<ThumbnailDescriptor, ThumbnailOutput>()
			.ForMember(d => d.ImageData, opts => opts.MapFrom(s => s.ImageData));



		// The four-argument MapFrom receives the source request as q and the ResolutionContext as
		// r. It maps the same request a second time, into BiometricFilterOptions, through
		// r.Mapper. That nested call works only if the configuration holds a map from this request
		// type to the options type; without one, AutoMapper throws when this member is resolved.
		// The other members of ListFilter are filled from the request by name matching.
		CreateMap<ListBiometricsRequest, ListFilter<BiometricFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<BiometricFilterOptions>(q)));
		// The streaming request is turned into the same ListFilter type as the list request, so
		// both can share one query path.
		CreateMap<StreamBiometricsRequest, ListFilter<BiometricFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<BiometricFilterOptions>(q)));

		// Departments follow the List and Stream pairing used for biometrics.
		CreateMap<ListDepartmentsRequest, ListFilter<DepartmentFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<DepartmentFilterOptions>(q)));
		CreateMap<StreamDepartmentsRequest, ListFilter<DepartmentFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<DepartmentFilterOptions>(q)));

		// Identifier requests use the same nested options mapping.
		CreateMap<ListIdentifiersRequest, ListFilter<IdentifierFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<IdentifierFilterOptions>(q)));
		CreateMap<StreamIdentifiersRequest, ListFilter<IdentifierFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<IdentifierFilterOptions>(q)));

		// People requests produce ListFilter of PersonFilterOptions in both their List and Stream
		// forms.
		CreateMap<ListPeopleRequest, ListFilter<PersonFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<PersonFilterOptions>(q)));
		CreateMap<StreamPeopleRequest, ListFilter<PersonFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<PersonFilterOptions>(q)));

		// Level requests follow the same pattern.
		CreateMap<ListLevelsRequest, ListFilter<LevelFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<LevelFilterOptions>(q)));
		CreateMap<StreamLevelsRequest, ListFilter<LevelFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<LevelFilterOptions>(q)));

		// Photo requests follow the same pattern.
		CreateMap<ListPhotosRequest, ListFilter<PhotoFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<PhotoFilterOptions>(q)));
		CreateMap<StreamPhotosRequest, ListFilter<PhotoFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<PhotoFilterOptions>(q)));

		// Vehicle requests follow the same pattern.
		CreateMap<ListVehiclesRequest, ListFilter<VehicleFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<VehicleFilterOptions>(q)));
		CreateMap<StreamVehiclesRequest, ListFilter<VehicleFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<VehicleFilterOptions>(q)));

		// PIN code requests follow the same pattern.
		CreateMap<ListPinCodesRequest, ListFilter<PinCodeFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<PinCodeFilterOptions>(q)));
		CreateMap<StreamPinCodesRequest, ListFilter<PinCodeFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<PinCodeFilterOptions>(q)));

		// Access point requests follow the same pattern.
		CreateMap<ListAccessPointsRequest, ListFilter<AccessPointFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<AccessPointFilterOptions>(q)));
		CreateMap<StreamAccessPointsRequest, ListFilter<AccessPointFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<AccessPointFilterOptions>(q)));

		// Timezone requests follow the same pattern.
		CreateMap<ListTimezonesRequest, ListFilter<TimezoneFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<TimezoneFilterOptions>(q)));
		CreateMap<StreamTimezonesRequest, ListFilter<TimezoneFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<TimezoneFilterOptions>(q)));

		// Timezone interval requests map to TimezoneIntervalFilterOptions.
		CreateMap<ListTimezoneIntervalsRequest, ListFilter<TimezoneIntervalFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<TimezoneIntervalFilterOptions>(q)));
		CreateMap<StreamTimezoneIntervalsRequest, ListFilter<TimezoneIntervalFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<TimezoneIntervalFilterOptions>(q)));

		// The request names say Shift, while the options type says ShiftworkInterval. Because the
		// nested Map call names the target type directly, the names do not need to match.
		CreateMap<ListTimezoneShiftIntervalsRequest, ListFilter<TimezoneShiftworkIntervalFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<TimezoneShiftworkIntervalFilterOptions>(q)));
		CreateMap<StreamTimezoneShiftIntervalsRequest, ListFilter<TimezoneShiftworkIntervalFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<TimezoneShiftworkIntervalFilterOptions>(q)));

		// Region requests follow the same pattern.
		CreateMap<ListRegionsRequest, ListFilter<RegionFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<RegionFilterOptions>(q)));
		CreateMap<StreamRegionsRequest, ListFilter<RegionFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<RegionFilterOptions>(q)));

		// These three property-related requests have only List forms. The third uses
		// PropertyBindingFilterOutput as its options type, so the nested map for
		// ListPropertiesRequest must target that type.
		CreateMap<ListCategoryRequest, ListFilter<PropertyCategoryFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<PropertyCategoryFilterOptions>(q)));
		CreateMap<ListPropertySchemeRequest, ListFilter<PropertySchemaFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<PropertySchemaFilterOptions>(q)));
		CreateMap<ListPropertiesRequest, ListFilter<PropertyBindingFilterOutput>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<PropertyBindingFilterOutput>(q)));

		// Two different request types map to the same RegionPersonLinkFilterOptions, so each one
		// needs its own nested map into that options type.
		CreateMap<ListPeopleInRegionRequest, ListFilter<RegionPersonLinkFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<RegionPersonLinkFilterOptions>(q)));
		CreateMap<ListPeopleRegionRequest, ListFilter<RegionPersonLinkFilterOptions>>().ForMember(d => d.FilterOptions, o => o.MapFrom((q, _, _, r) => r.Mapper.Map<RegionPersonLinkFilterOptions>(q)));



		// Identifiers copy only their validity window explicitly; all other members are matched by
		// name.
		CreateMap<IdentifierDescriptor, IdentifierOutput>()
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); });

		// The reverse identifier map guards the same two dates.
		CreateMap<IdentifierOutput, IdentifierDescriptor>()
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); });

		// The NoLinks identifier variant maps into the same IdentifierOutput with the same guards.
		CreateMap<IdentifierDescriptorNoLinks, IdentifierOutput>()
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); });

		// The reverse NoLinks identifier map guards ActiveFrom and ActiveUntil.
		CreateMap<IdentifierOutput, IdentifierDescriptorNoLinks>()
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); });

		// Here CaptureTimestamp is guarded, so a NoLinks descriptor without a timestamp leaves the
		// output's value unchanged.
		CreateMap<BiometricDescriptorNoLinks, BiometricOutput>()
			.ForMember(d => d.CaptureTimestamp, opts => { opts.PreCondition(q => q.CaptureTimestamp is not null); opts.MapFrom(s => s.CaptureTimestamp); })
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); });

		// Every configured member is guarded when producing the NoLinks biometric descriptor.
		CreateMap<BiometricOutput, BiometricDescriptorNoLinks>()
			.ForMember(d => d.CaptureTimestamp, opts => { opts.PreCondition(q => q.CaptureTimestamp is not null); opts.MapFrom(s => s.CaptureTimestamp); })
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); });

		// As in the full person map, PersonName and PersonSurname are written unconditionally, and
		// the remaining configured members are guarded.
		CreateMap<PersonDescriptorNoLinks, PersonOutput>()
			.ForMember(d => d.PersonName, opts => opts.MapFrom(s => s.PersonName))
			.ForMember(d => d.PersonSurname, opts => opts.MapFrom(s => s.PersonSurname))
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); })
			.ForMember(d => d.DepartmentId, opts => { opts.PreCondition(q => q.DepartmentId is not null); opts.MapFrom(s => s.DepartmentId); })
			.ForMember(d => d.TimezoneId, opts => { opts.PreCondition(q => q.TimezoneId is not null); opts.MapFrom(s => s.TimezoneId); });

		// The member list matches the full person map except that Version, Photo and
		// PropertyValues are not named. Whether the NoLinks type has those members is left to name
		// matching.
		CreateMap<PersonOutput, PersonDescriptorNoLinks>()
			.ForMember(d => d.PersonName, opts => { opts.PreCondition(q => q.PersonName is not null); opts.MapFrom(s => s.PersonName); })
			.ForMember(d => d.PersonSurname, opts => { opts.PreCondition(q => q.PersonSurname is not null); opts.MapFrom(s => s.PersonSurname); })
			.ForMember(d => d.PersonMidname, opts => { opts.PreCondition(q => q.PersonMidname is not null); opts.MapFrom(s => s.PersonMidname); })
			.ForMember(d => d.Type, opts => { opts.PreCondition(q => q.Type is not null); opts.MapFrom(s => s.Type); })
			.ForMember(d => d.Job, opts => { opts.PreCondition(q => q.Job is not null); opts.MapFrom(s => s.Job); })
			.ForMember(d => d.Email, opts => { opts.PreCondition(q => q.Email is not null); opts.MapFrom(s => s.Email); })
			.ForMember(d => d.Phone, opts => { opts.PreCondition(q => q.Phone is not null); opts.MapFrom(s => s.Phone); })
			.ForMember(d => d.Extra, opts => { opts.PreCondition(q => q.Extra is not null); opts.MapFrom(s => s.Extra); })
			.ForMember(d => d.ActiveFrom, opts => { opts.PreCondition(q => q.ActiveFrom is not null); opts.MapFrom(s => s.ActiveFrom); })
			.ForMember(d => d.ActiveUntil, opts => { opts.PreCondition(q => q.ActiveUntil is not null); opts.MapFrom(s => s.ActiveUntil); })
			.ForMember(d => d.DepartmentId, opts => { opts.PreCondition(q => q.DepartmentId is not null); opts.MapFrom(s => s.DepartmentId); })
			.ForMember(d => d.TimezoneId, opts => { opts.PreCondition(q => q.TimezoneId is not null); opts.MapFrom(s => s.TimezoneId); });



		// Name and code are written unconditionally; nothing else is configured.
		CreateMap<DepartmentDescriptorNoLinks, DepartmentOutput>()
			.ForMember(d => d.DepartmentName, opts => opts.MapFrom(s => s.DepartmentName))
			.ForMember(d => d.DepartmentCode, opts => opts.MapFrom(s => s.DepartmentCode));

		// Both members are guarded when producing the NoLinks department descriptor.
		CreateMap<DepartmentOutput, DepartmentDescriptorNoLinks>()
			.ForMember(d => d.DepartmentName, opts => { opts.PreCondition(q => q.DepartmentName is not null); opts.MapFrom(s => s.DepartmentName); })
			.ForMember(d => d.DepartmentCode, opts => { opts.PreCondition(q => q.DepartmentCode is not null); opts.MapFrom(s => s.DepartmentCode); });



		// RegionName is copied only when present.
		CreateMap<RegionOutput, RegionDescriptor>()
			.ForMember(d => d.RegionName, opts => { opts.PreCondition(q => q.RegionName is not null); opts.MapFrom(s => s.RegionName); });

		// The NoLinks region descriptor uses the same single guard.
		CreateMap<RegionOutput, RegionDescriptorNoLinks>()
			.ForMember(d => d.RegionName, opts => { opts.PreCondition(q => q.RegionName is not null); opts.MapFrom(s => s.RegionName); });



		// Event and EventObject differ in name, so the explicit MapFrom is the only way this
		// member gets copied. A log without an event object leaves Event unset.
		CreateMap<PassageLog, PassageLogOutput>()
			.ForMember(d => d.Event, opts => { opts.PreCondition(q => q.EventObject is not null); opts.MapFrom(s => s.EventObject); });

		// The reverse map sends Event back into EventObject, again only when Event is not null.
		CreateMap<PassageLogOutput, PassageLog>()
			.ForMember(d => d.EventObject, opts => { opts.PreCondition(q => q.Event is not null); opts.MapFrom(s => s.Event); });
	}
}
