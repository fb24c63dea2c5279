/*
 * Registers AutoMapper maps between the service's Protobuf messages and the data-layer output,
 * filter and include models, mostly in both directions. DriverProfile covers entity descriptors,
 * list requests, field-include flags, sorting and filter constraints and passage logs. The nested
 * DynamicProfile turns change-feed wrappers into update messages. Most members are matched by
 * name. Per-member conditions leave a destination member untouched when its source is null or
 * unset, so no null reaches a Protobuf string setter, which throws on null. DynamicProfile's
 * converter calls back into the running mapper for each changed entity, so the maps it needs must
 * be registered in the same configuration.
 */
using System;
using AutoMapper;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using Ixraren.Am;
using ixraren.data.am.module.models;
using ixraren.interactions.am.module.mapper.converters;
using Dynamic = Ixraren.Am.Dynamic;
using Internal = Ixraren.Am.Internal;

namespace ixraren.interactions.am.module.mapper
{
	/// <summary>
	/// Holds the static, request-independent maps; AutoMapper reads them when the profile is added
	/// to a MapperConfiguration.
	/// </summary>
	public class DriverProfile : Profile
    {
		/// <summary>
		/// Every map is declared here, so adding a type pair means adding a CreateMap call below;
		/// name-matched members need no ForMember entry.
		/// </summary>
		public DriverProfile()
		{

			// Chooses one schedule for the descriptor. The second ForMember calls target the same
			// two members, so their MapFrom joins the conditions set first. If both schedules are
			// present, only WeeklySchedule is copied, because the ShiftSchedule condition also
			// requires WeeklySchedule to be null. This suits a Protobuf oneof, where setting one
			// case clears the other.
			CreateMap<TimezoneOutput, TimezoneDescriptor>()
				.ForMember(x => x.WeeklySchedule,
					opt => opt.Condition(x => x.WeeklySchedule != null)
				)
				.ForMember(x => x.ShiftSchedule,
					opt => opt.Condition(x => x.WeeklySchedule == null && x.ShiftSchedule != null)
				)
				.ForMember(
					x => x.WeeklySchedule,
					opt => opt.MapFrom(x => x.WeeklySchedule)
				)
				.ForMember(
					x => x.ShiftSchedule,
					opt => opt.MapFrom(x => x.ShiftSchedule)
				);

			// Reads the oneof back by its ScheduleCase, so only the active case is copied. For
			// example, a descriptor whose ScheduleCase is ShiftSchedule fills only ShiftSchedule
			// and leaves WeeklySchedule as the new output has it.
			CreateMap<TimezoneDescriptor, TimezoneOutput>()
				.ForMember(
					x => x.WeeklySchedule,
					opt => opt.Condition(x => x.ScheduleCase == TimezoneDescriptor.ScheduleOneofCase.WeeklySchedule)
				)
				.ForMember(
					x => x.ShiftSchedule,
					opt => opt.Condition(x => x.ScheduleCase == TimezoneDescriptor.ScheduleOneofCase.ShiftSchedule)
				)
				.ForMember(
					x => x.WeeklySchedule,
					opt => opt.MapFrom(x => x.WeeklySchedule)
				)
				.ForMember(
					x => x.ShiftSchedule,
					opt => opt.MapFrom(x => x.ShiftSchedule)
				);

			// PreCondition runs before the source value is read, so a null reference or an empty
			// nullable member is skipped entirely. The destination field keeps its Protobuf
			// default instead of receiving null.
			CreateMap<ixraren.data.am.module.models.PersonOutput, PersonDescriptor>()
				.ForMember(x => x.Address, opt => opt.PreCondition(x => x.Address != null))
				.ForMember(x => x.PhoneNumber, opt => opt.PreCondition(x => x.PhoneNumber != null))
				.ForMember(x => x.Email, opt => opt.PreCondition(x => x.Email != null))
				.ForMember(x => x.Type, opt => opt.PreCondition(x => x.Type.HasValue))
				.ForMember(x => x.Document, opt => opt.PreCondition(x => x.Document != null))
				.ForMember(x => x.Comment, opt => opt.PreCondition(x => x.Comment != null))
				.ForMember(x => x.WhoCreated, opt => opt.PreCondition(x => x.WhoCreated != null))
				.ForMember(x => x.WhoChanged, opt => opt.PreCondition(x => x.WhoChanged != null))
				.ForMember(x => x.ExternalId, opt => opt.PreCondition(x => x.ExternalId != null))
				.ForMember(x => x.PersonnelNumber, opt => opt.PreCondition(x => x.PersonnelNumber != null))
				.ForMember(x => x.BeginTime, opt => opt.PreCondition(x => x.BeginTime.HasValue))
				.ForMember(x => x.ExpiredTime, opt => opt.PreCondition(x => x.ExpiredTime.HasValue))
				.ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt.HasValue))
				.ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt.HasValue))
				.ForMember(x => x.Address, opt => opt.PreCondition(x => x.Address != null))
				.ForMember(x => x.PhoneNumber, opt => opt.PreCondition(x => x.PhoneNumber != null))
				.ForMember(x => x.Email, opt => opt.PreCondition(x => x.Email != null))
				.ForMember(x => x.Photo, opt => opt.PreCondition(x => x.Photo != null))
				.ForMember(
					x => x.ExtendedParams,
					opt => opt.PreCondition((m1, m2, m3) =>
					{
						// The map options' State, if set, decides whether extended params are
						// copied. A PersonFilterOptions state copies them only when its Includes
						// flag asks for them. Any other state, including none, always copies them.
						if (m3.State is PersonFilterOptions includes)
							return includes.Includes.IncludeExtendedParams;
						else
							return true;
					})
				);
			// Creation and change authors come from the resolver types instead of by name.
			// Timestamps are read only when the Protobuf message holds one. The output is built
			// with its parameterless constructor.
			CreateMap<PersonDescriptor, ixraren.data.am.module.models.PersonOutput>()
				.ForMember(
					x => x.WhoCreated,
					opt => opt.MapFrom<WhoCreatedValueResolver>()
				)
				.ForMember(
					x => x.WhoChanged,
					opt => opt.MapFrom<WhoChangedValueResolver>()
				)
				.ForMember(
					x => x.UpdatedAt,
					opt => opt.PreCondition(x => x.UpdatedAt != null)
				)
				.ForMember(
					x => x.CreatedAt,
					opt => opt.PreCondition(x => x.CreatedAt != null)
				)
				.ForMember(
					x => x.BeginTime,
					opt => opt.PreCondition(x => x.BeginTime != null)
				)
				.ForMember(
					x => x.ExpiredTime,
					opt => opt.PreCondition(x => x.ExpiredTime != null)
				)
				.ForMember(
					x => x.Photo,
					c => c.Condition(d => d.Photo != null && !d.Photo.Blob.IsEmpty)
				)
				.ConstructUsing(x => new ixraren.data.am.module.models.PersonOutput());

			// CreatedAt and UpdatedAt are compared with their default value instead of null, so a
			// default value leaves the descriptor's timestamp unset.
			CreateMap<ixraren.data.am.module.models.DepartmentOutput, DepartmentDescriptor>()
				.ForMember(
					x => x.WhoChanged,
					opt => opt.PreCondition(x => x.WhoChanged != null)
				)
				.ForMember(
					x => x.WhoCreated,
					opt => opt.PreCondition(x => x.WhoCreated != null)
				)
				.ForMember(
					x => x.CreatedAt,
					opt => opt.PreCondition(x => x.CreatedAt != default)
				)
				.ForMember(
					x => x.UpdatedAt,
					opt => opt.PreCondition(x => x.UpdatedAt != default)				
				)
				.ForMember(
					x => x.ExtendedParams,
					opt => opt.PreCondition((m1, m2, m3) =>
					{
						// Same rule as for people, keyed on DepartmentFilterOptions. With no
						// matching state, extended params are always copied.
						if (m3.State is DepartmentFilterOptions includes)
							return includes.Includes.IncludeExtendedParams;
						else
							return true;
					})
				);
			// Unlike the forward map, this direction has no ExtendedParams rule; that member
			// follows plain name matching.
			CreateMap<DepartmentDescriptor, ixraren.data.am.module.models.DepartmentOutput>()
				.ForMember(
					x => x.WhoCreated,
					opt => opt.MapFrom<WhoCreatedValueResolver>()
				)
				.ForMember(
					x => x.WhoChanged,
					opt => opt.MapFrom<WhoChangedValueResolver>()
				)
				.ForMember(
					x => x.CreatedAt,
					opt => opt.PreCondition(x => x.CreatedAt != null)
				)
				.ForMember(
					x => x.UpdatedAt,
					opt => opt.PreCondition(x => x.UpdatedAt != null)
				)
				.ConstructUsing(x => new ixraren.data.am.module.models.DepartmentOutput());

			// ReverseMap registers the inverse pair with the same name-based member matching and
			// no conditions.
			CreateMap<LevelOutput, AccessLevelDescriptor>().ReverseMap();
			CreateMap<WeeklyScheduleOutput, WeeklyScheduleDescriptor>().ReverseMap();
			CreateMap<TimezoneIntervalOutput, IntervalDescriptor>().ReverseMap();
			CreateMap<TimezoneShiftworkIntervalOutput, ShiftIntervalDescriptor>().ReverseMap();
			CreateMap<AccessPointOutput, AccessPointDescriptor>().ReverseMap();
			CreateMap<VehicleOutput, VehicleDescriptor>().ReverseMap();
			CreateMap<PinCodeOutput, PinCodeDescriptor>().ReverseMap();
			// Description is the only guarded member; any other null string member of RegionOutput
			// still reaches its destination setter.
			CreateMap<RegionOutput, RegionDescriptor>()
				.ForMember(
					x => x.Description,
					x => x.PreCondition(x => x.Description != null)
				);
			// The reverse direction needs no guard, since descriptor string fields never hold
			// null.
			CreateMap<RegionDescriptor, RegionOutput>();
			// Name uses Condition, which is checked after the source value is resolved. Blob goes
			// through BlobConverter, typed on byte[] here and on ByteString in the reverse map.
			// The converter therefore has to handle both directions.
			CreateMap<PhotoOutput, PhotoDescriptor>()
				.ForMember(
					x => x.Name,
					x => x.Condition(d => d.Name != null)
				)
				.ForMember(
					x => x.Blob,
					x => x.ConvertUsing<BlobConverter, byte[]>()
				);
			CreateMap<PhotoDescriptor, PhotoOutput>()
				.ForMember(
					x => x.Blob,
					x => x.ConvertUsing<BlobConverter, ByteString>()
				);
			// Thumbnail bytes use BlobConverterEx instead of BlobConverter, in both directions.
			CreateMap<ThumbnailOutput, ThumbnailDescriptor>()
				.ForMember(
					x => x.Thumbnail,
					x => x.ConvertUsing<BlobConverterEx, byte[]>()
				);
			CreateMap<ThumbnailDescriptor, ThumbnailOutput>()
				.ForMember(
					x => x.Thumbnail,
					x => x.ConvertUsing<BlobConverterEx, ByteString>()
				);

			// List and stream requests become data-layer filter options by name matching. Both the
			// people list and the people stream land in PersonFilterOptions, which is also the
			// State the person map checks.
			CreateMap<ListDepartmentsRequest, DepartmentFilterOptions>();
			CreateMap<ListIdentifiersRequest, IdentifierFilterOptions>();
			CreateMap<ListPeopleRequest, PersonFilterOptions>();
			CreateMap<StreamPeopleRequest, PersonFilterOptions>();
			CreateMap<ListLevelsRequest, LevelFilterOptions>();
			CreateMap<ListPhotosRequest, PhotoFilterOptions>();
			CreateMap<ListVehiclesRequest, VehicleFilterOptions>();
			CreateMap<ListPinCodesRequest, PinCodeFilterOptions>();
			CreateMap<ListAccessPointsRequest, AccessPointFilterOptions>();
			CreateMap<ListTimezonesRequest, TimezoneFilterOptions>();
			CreateMap<ListTimezoneIntervalsRequest, TimezoneIntervalFilterOptions>();
			CreateMap<ListTimezoneShiftIntervalsRequest, TimezoneShiftworkIntervalFilterOptions>();
			CreateMap<ListRegionsRequest, RegionFilterOptions>();
			// Only this pair is also registered backwards, so category filter options can be
			// turned back into a request.
			CreateMap<ListCategoryRequest, PropertyCategoryFilterOptions>().ReverseMap();
			CreateMap<ListPropertySchemeRequest, PropertySchemeFilterOptions>();
			CreateMap<ListPeopleInRegionRequest, RegionPersonLinkFilterOptions>();

			// Include flags, sorting, filter constraints and page tokens are mapped separately.
			// This lets the nested members of the request maps above resolve through these maps.
			CreateMap<PeopleFieldsInclude, PersonFieldsInclude>();
			CreateMap<Ixraren.Am.DepartmentFieldsInclude, ixraren.data.am.module.models.DepartmentFieldsInclude>();
			CreateMap<Ixraren.Am.LevelFieldsInclude, ixraren.data.am.module.models.LevelFieldsInclude>();
			CreateMap<Ixraren.Am.TimezoneFieldsInclude, ixraren.data.am.module.models.TimezoneFieldsInclude>();
			CreateMap<Ixraren.Am.IdentifierFieldsInclude, ixraren.data.am.module.models.IdentifierFieldsInclude>();
			CreateMap<Ixraren.Am.RegionFieldsInclude, ixraren.data.am.module.models.RegionFieldsInclude>();
			CreateMap<GroupSort, Sorting>();
			CreateMap<GroupFilter, Filter>();
			CreateMap<Ixraren.Am.SortingConstraint, ixraren.data.am.module.models.SortingConstraint>();
			CreateMap<Ixraren.Am.GroupStringConstraint, ixraren.data.am.module.models.GroupStringConstraint>();
			CreateMap<StringConstraint, StringConstraints>();
			CreateMap<Ixraren.Am.GroupNumericConstraint, ixraren.data.am.module.models.GroupNumericConstraint>();
			CreateMap<NumericConstraint, NumericConstraints>();
			CreateMap<Ixraren.Am.FilterConstraint, ixraren.data.am.module.models.FilterConstraint>();
			CreateMap<Ixraren.Am.PageToken, ixraren.data.am.module.models.PageToken>();

			// Both timestamp members are skipped when the Protobuf message leaves them unset.
			CreateMap<IdentifierDescriptor, IdentifierOutput>()
				.ForMember(
					x => x.BeginTime,
					c => c.PreCondition(p => p.BeginTime != null)
				)
				.ForMember(
					x => x.ExpiredTime,
					c => c.PreCondition(p => p.ExpiredTime != null)
				);
			CreateMap<IdentifierOutput, IdentifierDescriptor>()
				.ForMember(
					x => x.BeginTime,
					c => c.PreCondition(p => p.BeginTime != null)
				)
				.ForMember(
					x => x.ExpiredTime,
					c => c.PreCondition(p => p.ExpiredTime != null)
				);
			// Identifier and IdentifierCard map both ways by name matching only.
			CreateMap<Identifier, IdentifierCard>().ReverseMap();

			// Same timestamp guards as the full identifier descriptor. Only the destination type
			// differs.
			CreateMap<IdentifierDescriptorNoLinks, IdentifierOutput>()
				.ForMember(
					x => x.BeginTime,
					c => c.PreCondition(p => p.BeginTime != null)
				)
				.ForMember(
					x => x.ExpiredTime,
					c => c.PreCondition(p => p.ExpiredTime != null)
				);
			CreateMap<IdentifierOutput, IdentifierDescriptorNoLinks>()
				.ForMember(
					x => x.BeginTime,
					c => c.PreCondition(p => p.BeginTime != null)
				)
				.ForMember(
					x => x.ExpiredTime,
					c => c.PreCondition(p => p.ExpiredTime != null)
				);

			// Matches the person-to-descriptor map above but has no Photo guard and no
			// ExtendedParams rule. Those members are copied by plain name matching, if the
			// descriptor has them.
			CreateMap<ixraren.data.am.module.models.PersonOutput, PersonDescriptorNoLinks>()
				.ForMember(x => x.Address, opt => opt.PreCondition(x => x.Address != null))
				.ForMember(x => x.PhoneNumber, opt => opt.PreCondition(x => x.PhoneNumber != null))
				.ForMember(x => x.Email, opt => opt.PreCondition(x => x.Email != null))
				.ForMember(x => x.Type, opt => opt.PreCondition(x => x.Type.HasValue))
				.ForMember(x => x.Document, opt => opt.PreCondition(x => x.Document != null))
				.ForMember(x => x.Comment, opt => opt.PreCondition(x => x.Comment != null))
				.ForMember(x => x.WhoCreated, opt => opt.PreCondition(x => x.WhoCreated != null))
				.ForMember(x => x.WhoChanged, opt => opt.PreCondition(x => x.WhoChanged != null))
				.ForMember(x => x.ExternalId, opt => opt.PreCondition(x => x.ExternalId != null))
				.ForMember(x => x.PersonnelNumber, opt => opt.PreCondition(x => x.PersonnelNumber != null))
				.ForMember(x => x.BeginTime, opt => opt.PreCondition(x => x.BeginTime.HasValue))
				.ForMember(x => x.ExpiredTime, opt => opt.PreCondition(x => x.ExpiredTime.HasValue))
				.ForMember(x => x.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt.HasValue))
				.ForMember(x => x.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt.HasValue));
			// Same resolvers, timestamp guards and construction as the full person descriptor.
			// There is no Photo condition here.
			CreateMap<PersonDescriptorNoLinks, ixraren.data.am.module.models.PersonOutput>()
				.ForMember(
					x => x.WhoCreated,
					opt => opt.MapFrom<WhoCreatedValueResolver>()
				)
				.ForMember(
					x => x.WhoChanged,
					opt => opt.MapFrom<WhoChangedValueResolver>()
				)
				.ForMember(
					x => x.UpdatedAt,
					opt => opt.PreCondition(x => x.UpdatedAt != null)
				)
				.ForMember(
					x => x.CreatedAt,
					opt => opt.PreCondition(x => x.CreatedAt != null)
				)
				.ForMember(
					x => x.BeginTime,
					opt => opt.PreCondition(x => x.BeginTime != null)
				)
				.ForMember(
					x => x.ExpiredTime,
					opt => opt.PreCondition(x => x.ExpiredTime != null)
				)
				.ConstructUsing(x => new ixraren.data.am.module.models.PersonOutput());

			// Author fields come from the resolvers. Timestamps have no guard in this direction,
			// unlike the full department descriptor.
			CreateMap<DepartmentDescriptorNoLinks, ixraren.data.am.module.models.DepartmentOutput>()
				.ForMember(
					x => x.WhoCreated,
					opt => opt.MapFrom<WhoCreatedValueResolver>()
				)
				.ForMember(
					x => x.WhoChanged,
					opt => opt.MapFrom<WhoChangedValueResolver>()
				);
			// Only the author strings are guarded. Timestamps follow plain name matching.
			CreateMap<ixraren.data.am.module.models.DepartmentOutput, DepartmentDescriptorNoLinks>()
				.ForMember(
					x => x.WhoChanged,
					opt => opt.PreCondition(x => x.WhoChanged != null)
				)
				.ForMember(
					x => x.WhoCreated,
					opt => opt.PreCondition(x => x.WhoCreated != null)
				);
			// DepartmentNoLinksOutput is a separate output type and maps both ways by name.
			CreateMap<DepartmentDescriptorNoLinks, DepartmentNoLinksOutput>()
				.ReverseMap();

			// These no-link descriptors map both ways without conditions. Each uses the same
			// output type as its full descriptor.
			CreateMap<TimezoneDescriptorNoLinks, TimezoneOutput>().ReverseMap();
			CreateMap<AccessLevelDescriptorNoLinks, LevelOutput>().ReverseMap();
			// Description is guarded as in the full region descriptor.
			CreateMap<RegionOutput, RegionDescriptorNoLinks>()
				.ForMember(
					x => x.Description,
					x => x.PreCondition(x => x.Description != null)
				);
			CreateMap<RegionDescriptorNoLinks, RegionOutput>();

			// PassageTime is skipped when the Protobuf message has no timestamp, and the output is
			// built with its parameterless constructor.
			CreateMap<Internal.PassageRequest.Types.PassageLog, PassageLogOutput>()
				.ForMember(
					x => x.PassageTime,
					c => c.PreCondition(p => p.PassageTime != null)
				)
				.ConstructUsing(x => new PassageLogOutput());
			// A default PassageTime is treated as unset and skipped, so the Protobuf timestamp
			// stays empty.
			CreateMap<PassageLogOutput, Internal.PassageRequest.Types.PassageLog>()
				.ForMember(
					x => x.PassageTime,
					c => c.PreCondition(p => p.PassageTime != default(DateTime))
				);
		}

		/// <summary>
		/// Holds the change-feed maps. Its converter calls back into the running mapper, so the
		/// entity maps it relies on must be in the same configuration.
		/// </summary>
		public class DynamicProfile : Profile
        {
			/// <summary>
			/// The custom converter comes first. The per-entity Changes maps it calls through the
			/// context's mapper follow it.
			/// </summary>
			public DynamicProfile()
			{

				// The converter replaces AutoMapper's member mapping. Each nullable change on the
				// wrapper is tested with HasValue, so absent entities leave their update field
				// unset. The transaction hash is always copied.
				CreateMap<ChangesWrapper, Dynamic.ListUpdatesResponse.Types.Update>().ConvertUsing((x, y, z) => {
					// The incoming destination is ignored and a fresh update is built on each
					// call.
					y = new Dynamic.ListUpdatesResponse.Types.Update();
					y.TransactionHash = x.TransactionHash;
					// z.Mapper is the mapper running this conversion. Each nested map resolves
					// through the Changes maps registered below.
					if (x.AccessLevel.HasValue) y.AccessLevel = z.Mapper.Map<Dynamic.AccessLevelUpdate>(x.AccessLevel);
					if (x.AccessPoint.HasValue) y.AccessPoint = z.Mapper.Map<Dynamic.AccessPointUpdate>(x.AccessPoint);
					if (x.Department.HasValue) y.Department = z.Mapper.Map<Dynamic.DepartmentUpdate>(x.Department);
					if (x.Identifier.HasValue) y.Identifier = z.Mapper.Map<Dynamic.IdentifierUpdate>(x.Identifier);
					if (x.Person.HasValue) y.Person = z.Mapper.Map<Dynamic.PersonUpdate>(x.Person);
					if (x.Photo.HasValue) y.Photo = z.Mapper.Map<Dynamic.PhotoUpdate>(x.Photo);
					if (x.Vehicle.HasValue) y.Vehicle = z.Mapper.Map<Dynamic.VehicleUpdate>(x.Vehicle);
					if (x.Timezone.HasValue) y.Timezone = z.Mapper.Map<Dynamic.TimezoneUpdate>(x.Timezone);
					if (x.ShiftInterval.HasValue) y.ShiftInterval = z.Mapper.Map<Dynamic.ShiftIntervalUpdate>(x.ShiftInterval);
					if (x.Interval.HasValue) y.Interval = z.Mapper.Map<Dynamic.IntervalUpdate>(x.Interval);
					if (x.Thumbnail.HasValue) y.Thumbnail = z.Mapper.Map<Dynamic.ThumbnailUpdate>(x.Thumbnail);
					if (x.PinCode.HasValue) y.PinCode = z.Mapper.Map<Dynamic.PinCodeUpdate>(x.PinCode);
					if (x.DepartmentLevel.HasValue) y.DepartmentLevel = z.Mapper.Map<Dynamic.LinkDepartmentLevelUpdate>(x.DepartmentLevel);
					if (x.PersonLevel.HasValue) y.PersonLevel = z.Mapper.Map<Dynamic.LinkPersonLevelUpdate>(x.PersonLevel);
					if (x.IdentifierLevel.HasValue) y.IdentifierLevel = z.Mapper.Map<Dynamic.LinkIdentifierLevelUpdate>(x.IdentifierLevel);
					if (x.Region.HasValue) y.Region = z.Mapper.Map<Dynamic.RegionUpdate>(x.Region);
					if (x.PropertyCategory.HasValue) y.PropertyCategory = z.Mapper.Map<Dynamic.PropertyCategoryUpdate>(x.PropertyCategory);
					// The source member is PropertySchema and the destination is PropertyScheme;
					// the pairing is written out here, not found by name matching.
					if (x.PropertySchema.HasValue) y.PropertyScheme = z.Mapper.Map<Dynamic.PropertySchemeUpdate>(x.PropertySchema);
					if (x.PersonProperty.HasValue) y.PersonProperty = z.Mapper.Map<Dynamic.PersonPropertyUpdate>(x.PersonProperty);
					if (x.DepartmentProperty.HasValue) y.DepartmentProperty = z.Mapper.Map<Dynamic.DepartmentPropertyUpdate>(x.DepartmentProperty);
					if (x.RegionPersonLink.HasValue) y.RegionPersonLink = z.Mapper.Map<Dynamic.RegionPersonLinkUpdate>(x.RegionPersonLink);
					return y;
			});

			// Each Changes wrapper maps to its update message by name matching. The converter
			// above reaches each one through z.Mapper.
			CreateMap<Changes<DepartmentOutput?>, Dynamic.DepartmentUpdate>();
			CreateMap<Changes<LevelOutput?>, Dynamic.AccessLevelUpdate>();
			CreateMap<Changes<IdentifierOutput?>, Dynamic.IdentifierUpdate>();
			CreateMap<Changes<AccessPointOutput?>, Dynamic.AccessPointUpdate>();
			CreateMap<Changes<PersonOutput?>, Dynamic.PersonUpdate>();
			CreateMap<Changes<PhotoOutput?>, Dynamic.PhotoUpdate>();
			CreateMap<Changes<VehicleOutput?>, Dynamic.VehicleUpdate>();
			CreateMap<Changes<TimezoneOutput?>, Dynamic.TimezoneUpdate>();
			// The shift-interval update is built from ShiftScheduleOutput changes, not from
			// TimezoneShiftworkIntervalOutput.
			CreateMap<Changes<ShiftScheduleOutput?>, Dynamic.ShiftIntervalUpdate>();
			CreateMap<Changes<TimezoneIntervalOutput?>, Dynamic.IntervalUpdate>();
			CreateMap<Changes<ThumbnailOutput?>, Dynamic.ThumbnailUpdate>();
			CreateMap<Changes<PinCodeOutput?>, Dynamic.PinCodeUpdate>();
			CreateMap<Changes<PersonLevelOutput?>, Dynamic.LinkPersonLevelUpdate>();
			CreateMap<Changes<IdentifierLevelOutput?>, Dynamic.LinkIdentifierLevelUpdate>();
			CreateMap<Changes<DepartmentLevelOutput?>, Dynamic.LinkDepartmentLevelUpdate>();
			CreateMap<Changes<RegionOutput?>, Dynamic.RegionUpdate>();
			CreateMap<Changes<PropertyCategoryOutput?>, Dynamic.PropertyCategoryUpdate>();
			CreateMap<Changes<PropertySchemeOutput?>, Dynamic.PropertySchemeUpdate>();
			// The same source type maps to two update messages. The destination type requested in
			// the converter picks which map runs.
			CreateMap<Changes<EntryPropertyOutput?>, Dynamic.PersonPropertyUpdate>();
			CreateMap<Changes<EntryPropertyOutput?>, Dynamic.DepartmentPropertyUpdate>();
			CreateMap<Changes<RegionPersonLinkOutput?>, Dynamic.RegionPersonLinkUpdate>();

			// Link outputs and the people-request sub-filters map by name matching. The
			// sub-filters become the nested filter models inside PersonFilterOptions.
			CreateMap<PersonLevelOutput, Dynamic.PersonLevelDescriptor>();
			CreateMap<RegionPersonLinkOutput, RegionPersonLink>();
			CreateMap<IdentifierLevelOutput, Dynamic.IdentifierLevelDescriptor>();
			CreateMap<DepartmentLevelOutput, Dynamic.DepartmentLevelDescriptor>();
			CreateMap<ListPeopleRequest.Types.PersonDepartmentFilter, PersonDepartmentFilter>();
			CreateMap<ListPeopleRequest.Types.PersonAccessLevelFilter, PersonLevelFilter>();
			CreateMap<ListPeopleRequest.Types.PersonIdentifierFilter, PersonIdentifierFilter>();
			CreateMap<ListPeopleRequest.Types.PersonVehicleFilter, PersonVehicleFilter>();
		}
	}	
	}
}
