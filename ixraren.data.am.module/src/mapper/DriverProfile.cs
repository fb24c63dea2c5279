/*
 * Registers the AutoMapper maps between the access-management models and their output types, in
 * both directions for most pairs. Most maps copy members by name. Custom rules keep a null or
 * blank incoming value from overwriting what the destination already holds, and turn interval
 * lists into schedule wrappers and back. Every nested conversion goes through the mapper passed in
 * the context, so the interval and identifier maps here also serve the schedule and card members.
 */
using ixraren.data.am.module.models;
using AutoMapper;
using System;
using System.Collections.Generic;

namespace ixraren.data.am.module.mapper {
    public class DriverProfile : Profile {
        public DriverProfile() {
            CreateMap<Department, DepartmentNoLinksOutput>();
            CreateMap<DepartmentNoLinksOutput, Department>();

            CreateMap<Department, DepartmentOutput>();
            CreateMap<DepartmentOutput, Department>();

            CreateMap<Person, PersonOutput>()
                .ForMember(x => x.HasPhoto, opt => {
                    opt.MapFrom((s, d, _, c) => {
                        // HasPhoto is true when a photo is loaded or when the source flag is
                        // already set, so a person with a null Photo and HasPhoto true still
                        // reports a photo.
                        return s.Photo != null || s.HasPhoto;
                    });
                });
            CreateMap<PersonOutput, Person>()
                .ForMember(x => x.Photo, opt => {
                    // A false PreCondition skips the member, so mapping onto an existing Person
                    // keeps its stored Photo instead of setting it to null; Thumbnail and
                    // Department below work the same way.
                    opt.PreCondition((s, d, c) => s.Photo != null);
                })
                .ForMember(x => x.Thumbnail, opt => {
                    opt.PreCondition((s, d, c) => s.Thumbnail != null);
                })
                .ForMember(x => x.Department, opt => {
                    opt.PreCondition((s, d, c) => s.Department != null);
                })
                .AfterMap((x, y) => {
                    // Runs after the member maps and links photo and thumbnail to each other, but
                    // only when both ended up set on the destination.
                    if (y.Photo != null && y.Thumbnail != null) {
                        y.Thumbnail.Photo = y.Photo;
                        y.Photo.Thumbnail = y.Thumbnail;
                    }
                });

            CreateMap<Timezone, TimezoneOutput>()
                .ForMember(x => x.WeeklySchedule, opt => {
                    // An empty schedule list is skipped, so the output's WeeklySchedule is never
                    // filled from zero intervals.
                    opt.PreCondition((s, d, c) => s.WeeklySchedule.Count > 0);
                })
                .ForMember(x => x.ShiftSchedule, opt => {
                    opt.PreCondition((s, d, c) => s.ShiftSchedule.Count > 0);
                });
            CreateMap<TimezoneOutput, Timezone>();

            CreateMap<TimezoneInterval, TimezoneIntervalOutput>()
                .ForMember(x => x.Name, x => x.PreCondition(b => !string.IsNullOrWhiteSpace(b.Name)));
            CreateMap<TimezoneIntervalOutput, TimezoneInterval>()
                .ForMember(x => x.Name, x => x.PreCondition(b => !string.IsNullOrWhiteSpace(b.Name)));

            CreateMap<TimezoneShiftworkInterval, TimezoneShiftworkIntervalOutput>()
                .ForMember(x => x.Name, x => x.PreCondition(b => !string.IsNullOrWhiteSpace(b.Name)));
            CreateMap<TimezoneShiftworkIntervalOutput, TimezoneShiftworkInterval>()
                .ForMember(x => x.Name, x => x.PreCondition(b => !string.IsNullOrWhiteSpace(b.Name)));

            // Wraps an interval list in a schedule output by mapping each item through the
            // TimezoneInterval map above.
            CreateMap<List<TimezoneInterval>, WeeklyScheduleOutput>()
                .ConvertUsing((x, y, c) => new WeeklyScheduleOutput {
                    Intervals = c.Mapper.Map<TimezoneIntervalOutput[]>(x)
                });
            // Unwraps the schedule back into a plain interval list.
            CreateMap<WeeklyScheduleOutput, ICollection<TimezoneInterval>>()
                .ConvertUsing((x, y, c) => c.Mapper.Map<List<TimezoneInterval>>(x.Intervals));

            CreateMap<List<TimezoneShiftworkInterval>, ShiftScheduleOutput>()
                .ConvertUsing((x, y, c) => new ShiftScheduleOutput {
                    Intervals = c.Mapper.Map<TimezoneShiftworkIntervalOutput[]>(x)
                });
            CreateMap<ShiftScheduleOutput, ICollection<TimezoneShiftworkInterval>>()
                .ConvertUsing((x, y, c) => c.Mapper.Map<List<TimezoneShiftworkInterval>>(x.Intervals));

            // A tracked shift-interval change holds one interval, carried as a schedule of it.
            CreateMap<TimezoneShiftworkInterval, ShiftScheduleOutput>()
                .ConvertUsing((x, y, c) => x == null ? null! : new ShiftScheduleOutput {
                    Intervals = c.Mapper.Map<TimezoneShiftworkIntervalOutput[]>(new[] { x })
                });

            CreateMap<AccessPointOutput, AccessPoint>()
                .ForMember(x => x.TimezoneId, x => x.MapFrom((b, y, z) => b.Timezone?.Id ?? b.TimezoneId))
                .ForMember(x => x.Name, x => x.Condition(b => !string.IsNullOrWhiteSpace(b.Name)))
                .ForMember(x => x.Timezone, opt => {
                    // The Timezone object is copied only when its Id equals Guid.Empty; a null
                    // Timezone or one with a non-empty Id leaves the destination untouched, and
                    // the link is carried by TimezoneId alone.
                    opt.Condition(x => x.Timezone?.Id == Guid.Empty);
                });
            CreateMap<AccessPoint, AccessPointOutput>()
                .ForMember(x => x.Name, x => x.Condition(b => !string.IsNullOrWhiteSpace(b.Name)));

            CreateMap<Biometric, BiometricOutput>();
            CreateMap<BiometricOutput, Biometric>();

            CreateMap<AccessLevel, LevelOutput>();
            CreateMap<LevelOutput, AccessLevel>();

            CreateMap<PhotoOutput, Photo>();
            CreateMap<Photo, PhotoOutput>()
                .ForMember(x => x.Name, x => x.Condition(b => !string.IsNullOrWhiteSpace(b.Name)));

            CreateMap<ThumbnailPhoto, ThumbnailOutput>();
            CreateMap<ThumbnailOutput, ThumbnailPhoto>();

            // The Name condition sits between the two ReverseMap calls, so it applies to the
            // VehicleOutput to Vehicle direction.
            CreateMap<Vehicle, VehicleOutput>()
                .ReverseMap()
                .ForMember(x => x.Name, x => x.Condition(b => !string.IsNullOrWhiteSpace(b.Name)))
                .ReverseMap();

            CreateMap<PinCode, PinCodeOutput>()
                .ReverseMap();

            CreateMap<Identifier, IdentifierOutput>()
                .ForMember(x => x.Name, x => x.Condition(b => !string.IsNullOrWhiteSpace(b.Name)))
                .ForMember(x => x.Identifier, x => x.MapFrom((s, d, _, c) => c.Mapper.Map<IdentifierCard>(s)));


            CreateMap<IdentifierOutput, Identifier>()
                .AfterMap((io, i) => {
                    // AfterMap runs last, so these values replace whatever member mapping set; the
                    // code is upper-cased, so "ab12" becomes "AB12", and a null code becomes an
                    // empty string.
                    i.Code = io.Identifier.Code?.ToUpper() ?? "";
                    i.Type = io.Identifier.Type;
                    i.Size = io.Identifier.Size;
                });

            CreateMap<Identifier, IdentifierCard>();

            CreateMap<DepartmentLevelOutput, DepartmentLevel>()
                .ReverseMap();

            CreateMap<IdentifierLevelOutput, IdentifierLevel>()
                .ReverseMap();

            CreateMap<PersonLevelOutput, PersonLevel>()
                .ReverseMap();

            CreateMap<BiometricLevelOutput, BiometricLevel>()
                .ReverseMap();

            CreateMap<Region, RegionOutput>()
                .ReverseMap();

            CreateMap<RegionPersonLink, RegionPersonLinkOutput>()
                .ReverseMap();

            CreateMap<PassageLog, PassageLogOutput>()
                .ReverseMap();

            CreateMap<PropertyScheme, PropertySchemeOutput>()
                .ReverseMap();
        }
    }
}
