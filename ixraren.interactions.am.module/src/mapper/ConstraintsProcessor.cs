/*
 * Converts the constraint oneof of a property descriptor to and from the JSON text held in
 * PropertySchemeOutput.Constraint. Going toward the model, the oneof case becomes a Constraints
 * object whose member is converted by the mapper, and that object is then serialized. Going back,
 * the JSON is deserialized and the first constraint found is mapped into the oneof. The profile
 * uses the class as the member resolver for Constraint and as an after-map action on the reverse
 * map.
 */
using AutoMapper;
using ixraren.data.am.module.models;
using ixraren.data.am.module.models.json_models;
using System.Text.Json;

namespace ixraren.interactions.am.module.mapper;

internal class ConstraintsProcessor : IValueResolver<Ixraren.Am.PropertyDescriptor, PropertySchemeOutput, Constraints?>,
		IValueResolver<Ixraren.Am.PropertyDescriptor, PropertySchemeOutput, string>,
		IMappingAction<PropertySchemeOutput, Ixraren.Am.PropertyDescriptor>
{
	public Constraints? Resolve(Ixraren.Am.PropertyDescriptor source, PropertySchemeOutput destination, Constraints? destMember, ResolutionContext context)
	{
		// An enum or range case yields a Constraints object with only that member set. An explicit
		// null case yields one with neither member set, and an unset oneof yields null.
		var variant = source.ConstraintsCase;
		switch (variant)
		{
			case Ixraren.Am.PropertyDescriptor.ConstraintsOneofCase.EnumConstraint:
				var enumerationValues = context.Mapper.Map<EnumerationConstraint>(source.EnumConstraint);
				return new Constraints
				{
					EnumConstraint = enumerationValues
				};
			case Ixraren.Am.PropertyDescriptor.ConstraintsOneofCase.RangeConstraint:
				var rangeConstraint = context.Mapper.Map<RangeConstraint>(source.RangeConstraint);

				return new Constraints
				{
					RangeConstraint = rangeConstraint
				};
			case Ixraren.Am.PropertyDescriptor.ConstraintsOneofCase.NullConstraint:
				return new Constraints();
			default:
				return null;
		}
	}

	/// <summary>
	/// A null from the case switch stays null, so the profile's not-null condition leaves the
	/// stored Constraint as it is. An explicit null constraint still serializes, as a Constraints
	/// object with no constraint set, and so it overwrites the stored value.
	/// </summary>
	public string? Resolve(Ixraren.Am.PropertyDescriptor source, PropertySchemeOutput destination, string? destMember, ResolutionContext context)
	{
		var constraint = Resolve(source, destination, default(Constraints), context);

		if (constraint == null)
		{
			return default;
		}

		return JsonSerializer.Serialize(constraint);
	}

	public void Process(PropertySchemeOutput source, Ixraren.Am.PropertyDescriptor destination, ResolutionContext context)
	{
		if (source.Constraint == null)
		{
			destination.NullConstraint = Google.Protobuf.WellKnownTypes.NullValue.NullValue;
			return;
		}

		var constraints = JsonSerializer.Deserialize<Constraints>(source.Constraint);

		// Enum is checked before range, so stored JSON that holds both gives the descriptor only
		// the enum constraint. JSON that holds neither falls through to the null constraint.
		if (constraints!.EnumConstraint != null)
		{
			destination.EnumConstraint = context.Mapper.Map<Ixraren.Am.EnumerationConstraints>(constraints.EnumConstraint);
			return;
		}

		if (constraints!.RangeConstraint != null)
		{
			destination.RangeConstraint = context.Mapper.Map<Ixraren.Am.RangeConstraint>(constraints.RangeConstraint);
			return;
		}

		destination.NullConstraint = Google.Protobuf.WellKnownTypes.NullValue.NullValue;
	}
}
