/*
 * Optional constraints on a value: an enumeration, a range, both or neither.
 */
namespace ixraren.data.am.module.models.json_models
{
  public readonly record struct Constraints
  {
    public EnumerationConstraint? EnumConstraint { get; init; }
    public RangeConstraint? RangeConstraint { get; init; }
  }
}
