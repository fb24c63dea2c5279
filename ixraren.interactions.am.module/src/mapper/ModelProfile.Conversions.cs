/*
 * Registers AutoMapper maps between the REST output models and the generated gRPC descriptors in
 * both directions for timezones, persons, departments, biometrics, photos and thumbnails. It also
 * registers maps from interval descriptors to interval outputs, and from list and stream requests
 * to ListFilter objects. Most member rules are PreConditions: when one returns false, AutoMapper
 * leaves that destination member untouched, so unset dates, nulls and empty schedules keep the
 * destination's default. Blob members pass through the converters named in ConvertUsing. The
 * filter maps call the running mapper again to build Options from the same request, so a map from
 * each request type to its options type must also be registered, or mapping throws.
 */
using AutoMapper;

using ixraren.data.am.module.models;
using ixraren.interactions.am.module.controllers.api.v1.models;
using ixraren.interactions.am.module.mapper.converters;

using csGrpc = Ixraren.Am;

namespace ixraren.interactions.am.module.mapper {
	
	public partial class ModelProfile: Profile {
		
		/// <summary>
		/// All maps are declared in the constructor, so AutoMapper picks them up when this profile
		/// is added to a mapper configuration.
		/// </summary>
		public ModelProfile() {
			
			#region Output conversions

			// A schedule whose Intervals array has Length 0 is not written, so the descriptor's
			// oneof is not set for that branch.
			CreateMap<TimezoneOutput, csGrpc.TimezoneDescriptor>()
				.ForMember(dest => dest.WeeklySchedule, opt => {
					opt.PreCondition(x => x.WeeklySchedule.Intervals.Length > 0);
					opt.MapFrom(x => x.WeeklySchedule);
				})
				.ForMember(dest => dest.ShiftSchedule, opt => {
					opt.PreCondition(x => x.ShiftSchedule.Intervals.Length > 0);
					opt.MapFrom(x => x.ShiftSchedule);
				})
				.ForMember(dest => dest.CreatedAt, opt => {
					// A CreatedAt equal to the default of its type counts as unset and is left out
					// of the descriptor.
					opt.PreCondition(x => x.CreatedAt != default);
				})
				.ForMember(dest => dest.UpdatedAt, opt => {
					opt.PreCondition(x => x.UpdatedAt != default);
				});
			;

			// Only the branch named by the ScheduleCase discriminator is copied. For example, a
			// descriptor carrying a ShiftSchedule leaves TimezoneOutput.WeeklySchedule at its
			// default.
			CreateMap<csGrpc.TimezoneDescriptor, TimezoneOutput>()
				.ForMember(dest => dest.WeeklySchedule, opt => {
					// If the descriptor holds neither schedule, ScheduleCase matches neither check
					// and both output schedules keep their defaults.
					opt.PreCondition(x => x.ScheduleCase == csGrpc.TimezoneDescriptor.ScheduleOneofCase.WeeklySchedule);
					opt.MapFrom(x => x.WeeklySchedule);
				})
				.ForMember(dest => dest.ShiftSchedule, opt => {
					opt.PreCondition(x => x.ScheduleCase == csGrpc.TimezoneDescriptor.ScheduleOneofCase.ShiftSchedule);
					opt.MapFrom(x => x.ShiftSchedule);
				})
				.ForMember(dest => dest.CreatedAt, opt => opt.Ignore())
				.ForMember(dest => dest.UpdatedAt, opt => opt.Ignore())
				;

			// The descriptor without links gets the same default-date checks but no schedule
			// rules.
			CreateMap<TimezoneOutput, csGrpc.TimezoneDescriptorNoLinks>()
				.ForMember(dest => dest.CreatedAt, opt => {
					opt.PreCondition(x => x.CreatedAt != default);
				})
				.ForMember(dest => dest.UpdatedAt, opt => {
					opt.PreCondition(x => x.UpdatedAt != default);
				});
			;

			// Unlike the map from TimezoneDescriptor, this reverse map copies CreatedAt and
			// UpdatedAt whenever they differ from their default.
			CreateMap<csGrpc.TimezoneDescriptorNoLinks, TimezoneOutput>()
				.ForMember(dest => dest.CreatedAt, opt => {
					opt.PreCondition(x => x.CreatedAt != default);
				})
				.ForMember(dest => dest.UpdatedAt, opt => {
					opt.PreCondition(x => x.UpdatedAt != default);
				});
			;

			// A StartedAt or EndedAt equal to the default is skipped, so the interval output keeps
			// its own default for it.
			CreateMap<csGrpc.IntervalDescriptor, TimezoneIntervalOutput>()
				.ForMember(dest => dest.StartedAt, opt => opt.PreCondition(x => x.StartedAt != default))
				.ForMember(dest => dest.EndedAt, opt => opt.PreCondition(x => x.EndedAt != default))
			;

			// Each optional member is written only when the source holds a value: references are
			// checked against null, nullable values with HasValue, and Photo against default.
			CreateMap<PersonOutput, csGrpc.PersonDescriptor>()
				.ForMember(dest => dest.Address, opt => opt.PreCondition(x => x.Address != null))
				.ForMember(dest => dest.PhoneNumber, opt => opt.PreCondition(x => x.PhoneNumber != null))
				.ForMember(dest => dest.Email, opt => opt.PreCondition(x => x.Email != null))
				.ForMember(dest => dest.Type, opt => opt.PreCondition(x => x.Type.HasValue))
				.ForMember(dest => dest.Document, opt => opt.PreCondition(x => x.Document != null))
				.ForMember(dest => dest.Comment, opt => opt.PreCondition(x => x.Comment != null))
				.ForMember(dest => dest.WhoCreated, opt => opt.PreCondition(x => x.WhoCreated != null))
				.ForMember(dest => dest.WhoChanged, opt => opt.PreCondition(x => x.WhoChanged != null))
				.ForMember(dest => dest.ExternalId, opt => opt.PreCondition(x => x.ExternalId != null))
				.ForMember(dest => dest.PersonnelNumber, opt => opt.PreCondition(x => x.PersonnelNumber != null))
				.ForMember(dest => dest.BeginTime, opt => opt.PreCondition(x => x.BeginTime.HasValue))
				.ForMember(dest => dest.ExpiredTime, opt => opt.PreCondition(x => x.ExpiredTime.HasValue))
				.ForMember(dest => dest.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt.HasValue))
				.ForMember(dest => dest.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt.HasValue))
				.ForMember(dest => dest.Address, opt => opt.PreCondition(x => x.Address != null))
				.ForMember(dest => dest.PhoneNumber, opt => opt.PreCondition(x => x.PhoneNumber != null))
				.ForMember(dest => dest.Email, opt => opt.PreCondition(x => x.Email != null))
				.ForMember(dest => dest.Photo, opt => opt.PreCondition(x => x.Photo != default))
				.ForMember(dest => dest.ExtendedParams, opt => opt.PreCondition(x => x.ExtendedParams != null))
				;

			// WhoCreated and WhoChanged are filled by the resolver classes instead of same-name
			// copying, and dates equal to their default are skipped.
			CreateMap<csGrpc.PersonDescriptor, PersonOutput>()
				.ForMember(dest => dest.WhoCreated, opt => opt.MapFrom<WhoCreatedValueResolver>())
				.ForMember(dest => dest.WhoChanged, opt => opt.MapFrom<WhoChangedValueResolver>())
				.ForMember(dest => dest.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != default))
				.ForMember(dest => dest.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != default))
				.ForMember(dest => dest.BeginTime, opt => opt.PreCondition(x => x.BeginTime != default))
				.ForMember(dest => dest.ExpiredTime, opt => opt.PreCondition(x => x.ExpiredTime != default))
				.ForMember(dest => dest.Photo, c => {
					// Photo is copied only when the descriptor has one and its Blob holds at least
					// one byte, so an empty photo leaves the output's Photo at its default.
					c.PreCondition(d => d.Photo != null && !d.Photo.Blob.IsEmpty);
				});
			;
			
			// Departments use the same resolvers and default-date checks as persons.
			CreateMap<csGrpc.DepartmentDescriptor, DepartmentOutput>()
				.ForMember(dest => dest.WhoCreated, opt => opt.MapFrom<WhoCreatedValueResolver>())
				.ForMember(dest => dest.WhoChanged, opt => opt.MapFrom<WhoChangedValueResolver>())
				.ForMember(dest => dest.CreatedAt, opt => opt.PreCondition(x => x.CreatedAt != default))
				.ForMember(dest => dest.UpdatedAt, opt => opt.PreCondition(x => x.UpdatedAt != default));
			;

			// Null WhoChanged, WhoCreated and ExtendedParams are skipped, leaving the descriptor's
			// defaults in place.
			CreateMap<DepartmentOutput, csGrpc.DepartmentDescriptor>()
				.ForMember(dest => dest.WhoChanged, opt => {
					opt.PreCondition(x => x.WhoChanged != null);
				})
				.ForMember(dest => dest.WhoCreated, opt => {
					opt.PreCondition(x => x.WhoCreated != null);
				})
				.ForMember(dest => dest.CreatedAt, opt => {
					// This PreCondition reads the value and then always returns true, so CreatedAt
					// is mapped in every case, including a default value.
					opt.PreCondition(x => { _ = x.CreatedAt; return true; });
				})
				.ForMember(dest => dest.UpdatedAt, opt => {
					opt.PreCondition(x => { _ = x.UpdatedAt; return true; });
				})
				.ForMember(dest => dest.ExtendedParams, opt => {
					opt.PreCondition(x => x.ExtendedParams != null);
				})
			;

			// Blob goes through BytesBlobConverter with byte[] as the source member type.
			// BeginTime and ExpiredTime are copied only when the nullable has a value.
			CreateMap<BiometricOutput, csGrpc.BiometricDescriptor>()
				.ForMember(dest => dest.Blob, opt => {
					opt.ConvertUsing<BytesBlobConverter, byte[]>();
				})
				.ForMember(dest => dest.BeginTime, c => {
					c.PreCondition(p => p.BeginTime.HasValue);
				})
				.ForMember(dest => dest.ExpiredTime, c => {
					c.PreCondition(p => p.ExpiredTime.HasValue);
				});


			// The converter here takes the ByteString source member. CreatedAt and UpdatedAt are
			// ignored, so the output never gets them from the descriptor.
			CreateMap<csGrpc.BiometricDescriptor, BiometricOutput>()
				.ForMember(dest => dest.Blob, x => {
					x.ConvertUsing<BytesBlobConverter, Google.Protobuf.ByteString>();
				})
				.ForMember(dest => dest.CreatedAt, x => x.Ignore())
				.ForMember(dest => dest.UpdatedAt, x => x.Ignore())
				.ForMember(dest => dest.BeginTime, c => {
					// Validity dates are copied only when the descriptor's value is not null.
					c.PreCondition(p => p.BeginTime != null);
				})
				.ForMember(dest => dest.ExpiredTime, c => {
					c.PreCondition(p => p.ExpiredTime != null);
				});
			;

			// Photo blobs in both directions use BlobConverter. Its second type argument names the
			// source member type: byte[] going out, ByteString coming back.
			CreateMap<PhotoOutput, csGrpc.PhotoDescriptor>()
				.ForMember(dest => dest.Blob, x => { 
					x.ConvertUsing<BlobConverter, byte[]>(); 
				})
			;

			CreateMap<csGrpc.PhotoDescriptor, PhotoOutput>()
				.ForMember(dest => dest.Blob, x => { 
					x.ConvertUsing<BlobConverter, Google.Protobuf.ByteString>(); 
				})
			;

			// Thumbnails follow the photo pattern but use BlobConverterEx in both directions.
			CreateMap<ThumbnailOutput, csGrpc.ThumbnailDescriptor>()
				.ForMember(dest => dest.Blob, x => { 
					x.ConvertUsing<BlobConverterEx, byte[]>(); 
				})
			;

			CreateMap<csGrpc.ThumbnailDescriptor, ThumbnailOutput>()
				.ForMember(dest => dest.Blob, x => { 
					x.ConvertUsing<BlobConverterEx, Google.Protobuf.ByteString>(); 
				})
			;

			#endregion

			#region Input conversions


			// map ListPersonsRequest to ListFilter<PersonFilterOptions>
			CreateMap<csGrpc.ListPersonsRequest, ListFilter<PersonFilterOptions>>()
				.ForMember(dest => dest.Options, x => x.MapFrom<PersonFilterOptions>((src, dest, m, c) =>
					c.Mapper.Map<PersonFilterOptions>(src)
				))
			;

			// map ListBiometricsRequest to ListFilter<BiometricFilterOptions>
			CreateMap<csGrpc.ListBiometricsRequest, ListFilter<BiometricFilterOptions>>()
				.ForMember(dest => dest.Options, x => x.MapFrom<BiometricFilterOptions>((src, dest, m, c) =>
					c.Mapper.Map<BiometricFilterOptions>(src)
				))
			;

			// map StreamBiometricsRequest to ListFilter<BiometricFilterOptions>
			CreateMap<csGrpc.StreamBiometricsRequest, ListFilter<BiometricFilterOptions>>()
				.ForMember(dest => dest.Options, x => x.MapFrom<BiometricFilterOptions>((src, dest, m, c) =>
					c.Mapper.Map<BiometricFilterOptions>(src)
				))
			;

			// map ListDepartmentsRequest to ListFilter<DepartmentFilterOptions>
			CreateMap<csGrpc.ListDepartmentsRequest, ListFilter<DepartmentFilterOptions>>()
				.ForMember(dest => dest.Options, x => x.MapFrom<DepartmentFilterOptions>((src, dest, m, c) =>
					c.Mapper.Map<DepartmentFilterOptions>(src)
				))
			;

			#endregion
    	}
	}
}
