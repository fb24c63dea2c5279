/*
 * Converts change records from the data layer into the Dynamic list-updates message types, and
 * converts incoming people-list filters into data-layer filter models, using AutoMapper. The main
 * conversion builds one Update per ChangesWrapper and copies each change kind it holds through the
 * same mapper. It depends on the per-kind maps registered after it. Because of that, every change
 * kind set at the top needs a matching Changes map lower down. All maps are registered when the
 * DynamicProfile constructor runs, and AutoMapper reads them when its configuration is built.
 */
using ixraren.data.am.module.models;

using Ixraren.Am;

using AutoMapper;

namespace ixraren.interactions.am.module.mapper;

public partial class ModelProfile : Profile
{
    public class DynamicProfile : Profile
    {
        public DynamicProfile()
        {
            // The converter builds the result by hand instead of relying on member matching. It
            // copies TransactionHash, then fills only the change kinds the wrapper actually
            // carries and leaves the rest unset.
            CreateMap<ChangesWrapper, Ixraren.Am.Dynamic.ListUpdatesResponse.Types.Update>()
                .ConvertUsing((x, y, z) =>
                {
                    // The destination argument is replaced with a fresh object, so an existing
                    // destination passed into Map is not filled in. The caller always receives
                    // this new instance.
                    y = new()
                    {
                        TransactionHash = x.TransactionHash
                    };

                    // z.Mapper resolves through the whole configuration, so the map for this
                    // target type must be registered below. Without that registration the call
                    // fails at runtime. A false HasValue skips the member, so a wrapper holding
                    // only a Person change yields an Update with just TransactionHash and Person
                    // set.
                    if (x.AccessLevel.HasValue) y.AccessLevel = z.Mapper.Map<Ixraren.Am.Dynamic.AccessLevelUpdate>(x.AccessLevel);

                    if (x.AccessPoint.HasValue) y.AccessPoint = z.Mapper.Map<Ixraren.Am.Dynamic.AccessPointUpdate>(x.AccessPoint);

                    if (x.Department.HasValue) y.Department = z.Mapper.Map<Ixraren.Am.Dynamic.DepartmentUpdate>(x.Department);

                    if (x.Identifier.HasValue) y.Identifier = z.Mapper.Map<Ixraren.Am.Dynamic.IdentifierUpdate>(x.Identifier);

                    if (x.Biometric.HasValue) y.Biometric = z.Mapper.Map<Ixraren.Am.Dynamic.BiometricUpdate>(x.Biometric);

                    if (x.Person.HasValue) y.Person = z.Mapper.Map<Ixraren.Am.Dynamic.PersonUpdate>(x.Person);

                    if (x.Photo.HasValue) y.Photo = z.Mapper.Map<Ixraren.Am.Dynamic.PhotoUpdate>(x.Photo);

                    if (x.Vehicle.HasValue) y.Vehicle = z.Mapper.Map<Ixraren.Am.Dynamic.VehicleUpdate>(x.Vehicle);

                    if (x.Timezone.HasValue) y.Timezone = z.Mapper.Map<Ixraren.Am.Dynamic.TimezoneUpdate>(x.Timezone);

                    if (x.ShiftInterval.HasValue) y.ShiftInterval = z.Mapper.Map<Ixraren.Am.Dynamic.ShiftIntervalUpdate>(x.ShiftInterval);

                    if (x.Interval.HasValue) y.Interval = z.Mapper.Map<Ixraren.Am.Dynamic.IntervalUpdate>(x.Interval);

                    if (x.Thumbnail.HasValue) y.Thumbnail = z.Mapper.Map<Ixraren.Am.Dynamic.ThumbnailUpdate>(x.Thumbnail);

                    if (x.PinCode.HasValue) y.PinCode = z.Mapper.Map<Ixraren.Am.Dynamic.PinCodeUpdate>(x.PinCode);

                    if (x.DepartmentLevel.HasValue) y.DepartmentLevel = z.Mapper.Map<Ixraren.Am.Dynamic.LinkDepartmentLevelUpdate>(x.DepartmentLevel);

                    if (x.PersonLevel.HasValue) y.PersonLevel = z.Mapper.Map<Ixraren.Am.Dynamic.LinkPersonLevelUpdate>(x.PersonLevel);

                    if (x.IdentifierLevel.HasValue) y.IdentifierLevel = z.Mapper.Map<Ixraren.Am.Dynamic.LinkIdentifierLevelUpdate>(x.IdentifierLevel);

                    if (x.BiometricLevel.HasValue) y.BiometricLevel = z.Mapper.Map<Ixraren.Am.Dynamic.LinkBiometricLevelUpdate>(x.BiometricLevel);

                    if (x.Region.HasValue) y.Region = z.Mapper.Map<Ixraren.Am.Dynamic.RegionUpdate>(x.Region);

                    if (x.PropertyCategory.HasValue) y.PropertyCategory = z.Mapper.Map<Ixraren.Am.Dynamic.PropertyCategoryUpdate>(x.PropertyCategory);

                    // The source member is PropertySchema and the target member is PropertyScheme,
                    // so this pairing is written out explicitly. It relies on the map registered
                    // for Changes<PropertySchemaOutput>.
                    if (x.PropertySchema.HasValue) y.PropertyScheme = z.Mapper.Map<Ixraren.Am.Dynamic.PropertySchemeUpdate>(x.PropertySchema);

                    // Both property updates come from the same Changes<EntryPropertyOutput> source
                    // type. The destination type requested here decides which of the two maps is
                    // used.
                    if (x.PersonProperty.HasValue) y.PersonProperty = z.Mapper.Map<Ixraren.Am.Dynamic.PersonPropertyUpdate>(x.PersonProperty);

                    if (x.DepartmentProperty.HasValue) y.DepartmentProperty = z.Mapper.Map<Ixraren.Am.Dynamic.DepartmentPropertyUpdate>(x.DepartmentProperty);

                    if (x.RegionPersonLink.HasValue) y.RegionPersonLink = z.Mapper.Map<Ixraren.Am.Dynamic.RegionPersonLinkUpdate>(x.RegionPersonLink);

                    return y;
                });


            // Each Changes map relies on AutoMapper's convention matching of member names between
            // the change record and its update message. The returned mapping expression is
            // discarded because nothing further is configured.
            _ = CreateMap<Changes<DepartmentOutput>, Ixraren.Am.Dynamic.DepartmentUpdate>();
            _ = CreateMap<Changes<LevelOutput>, Ixraren.Am.Dynamic.AccessLevelUpdate>();
            _ = CreateMap<Changes<IdentifierOutput>, Ixraren.Am.Dynamic.IdentifierUpdate>();
            _ = CreateMap<Changes<BiometricOutput>, Ixraren.Am.Dynamic.BiometricUpdate>();
            _ = CreateMap<Changes<AccessPointOutput>, Ixraren.Am.Dynamic.AccessPointUpdate>();
            _ = CreateMap<Changes<PersonOutput>, Ixraren.Am.Dynamic.PersonUpdate>();

            _ = CreateMap<Changes<PhotoOutput>, Ixraren.Am.Dynamic.PhotoUpdate>();
            _ = CreateMap<Changes<VehicleOutput>, Ixraren.Am.Dynamic.VehicleUpdate>();
            _ = CreateMap<Changes<TimezoneOutput>, Ixraren.Am.Dynamic.TimezoneUpdate>();
            _ = CreateMap<Changes<ShiftScheduleOutput>, Ixraren.Am.Dynamic.ShiftIntervalUpdate>();
            _ = CreateMap<Changes<TimezoneIntervalOutput>, Ixraren.Am.Dynamic.IntervalUpdate>();
            _ = CreateMap<Changes<PinCodeOutput>, Ixraren.Am.Dynamic.PinCodeUpdate>();

            _ = CreateMap<Changes<PersonLevelOutput>, Ixraren.Am.Dynamic.LinkPersonLevelUpdate>();
            _ = CreateMap<Changes<IdentifierLevelOutput>, Ixraren.Am.Dynamic.LinkIdentifierLevelUpdate>();
            _ = CreateMap<Changes<BiometricLevelOutput>, Ixraren.Am.Dynamic.LinkBiometricLevelUpdate>();
            _ = CreateMap<Changes<DepartmentLevelOutput>, Ixraren.Am.Dynamic.LinkDepartmentLevelUpdate>();

            _ = CreateMap<Changes<ThumbnailOutput>, Ixraren.Am.Dynamic.ThumbnailUpdate>();

            _ = CreateMap<Changes<RegionOutput>, Ixraren.Am.Dynamic.RegionUpdate>();
            _ = CreateMap<Changes<PropertyCategoryOutput>, Ixraren.Am.Dynamic.PropertyCategoryUpdate>();

            _ = CreateMap<Changes<PropertySchemaOutput>, Ixraren.Am.Dynamic.PropertySchemeUpdate>();
            // Two maps share one source type, which AutoMapper allows because maps are keyed by
            // the source and destination pair.
            _ = CreateMap<Changes<EntryPropertyOutput>, Ixraren.Am.Dynamic.PersonPropertyUpdate>();
            _ = CreateMap<Changes<EntryPropertyOutput>, Ixraren.Am.Dynamic.DepartmentPropertyUpdate>();
            _ = CreateMap<Changes<RegionPersonLinkOutput>, Ixraren.Am.Dynamic.RegionPersonLinkUpdate>();

            // These maps go from output types to Dynamic descriptor and RegionPersonLink message
            // types and again rely on member-name matching. They can be used wherever those output
            // types must be converted to these message types.
            _ = CreateMap<PersonLevelOutput, Ixraren.Am.Dynamic.PersonLevelDescriptor>();
            _ = CreateMap<RegionPersonLinkOutput, Ixraren.Am.RegionPersonLink>();
            _ = CreateMap<IdentifierLevelOutput, Ixraren.Am.Dynamic.IdentifierLevelDescriptor>();
            _ = CreateMap<BiometricLevelOutput, Ixraren.Am.Dynamic.BiometricLevelDescriptor>();
            _ = CreateMap<DepartmentLevelOutput, Ixraren.Am.Dynamic.DepartmentLevelDescriptor>();

            // These maps run the other way, from request filter types to data-layer filter models.
            // The AccessLevel filter maps to PersonLevelFilter even though the type names differ,
            // because the pair is named explicitly. Member matching within each pair is still by
            // convention.
            _ = CreateMap<ListPeopleRequest.Types.PersonDepartmentFilter, ixraren.data.am.module.models.PersonDepartmentFilter>();
            _ = CreateMap<ListPeopleRequest.Types.PersonAccessLevelFilter, PersonLevelFilter>();
            _ = CreateMap<ListPeopleRequest.Types.PersonIdentifierFilter, ixraren.data.am.module.models.PersonIdentifierFilter>();
            _ = CreateMap<ListPeopleRequest.Types.PersonVehicleFilter, ixraren.data.am.module.models.PersonVehicleFilter>();
        }
    }
}
