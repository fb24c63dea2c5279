/*
 * Registers AutoMapper maps in both directions between the Ixraren.Am constraint types and the
 * json_models constraint types. Every pair goes to a custom converter instead of member-by-member
 * mapping.
 */
using ixraren.data.am.module.models.json_models;
using ixraren.interactions.am.module.mapper.converters;
using AutoMapper;

namespace ixraren.interactions.am.module.mapper;

public class ConstraintProfile : Profile
{
    public ConstraintProfile()
    {
        // Each converter type must implement ITypeConverter for every source/destination pair
        // registered to it, including both directions.
        CreateMap<Ixraren.Am.EnumerationConstraints, EnumerationConstraint>().ConvertUsing<EnumConstraintConverter>();
        CreateMap<EnumerationConstraint, Ixraren.Am.EnumerationConstraints>().ConvertUsing<EnumConstraintConverter>();

        CreateMap<Ixraren.Am.EnumerationConstraintsItem, EnumerationItem>().ConvertUsing<EnumConstraintConverter>();
        CreateMap<EnumerationItem, Ixraren.Am.EnumerationConstraintsItem>().ConvertUsing<EnumConstraintConverter>();

        CreateMap<Ixraren.Am.RangeConstraint, RangeConstraint>().ConvertUsing<RangeConstraintConverter>();
        CreateMap<RangeConstraint, Ixraren.Am.RangeConstraint>().ConvertUsing<RangeConstraintConverter>();
    }
}
