/*
 * Minimum, maximum and default of a range, held as objects. new RangeConstraint() sets all three
 * to empty anonymous objects.
 */
namespace ixraren.data.am.module.models.json_models
{
  public readonly record struct RangeConstraint
  {
    public RangeConstraint()
    {
    }

    public object Min { get; init; } = new { };
    public object Max { get; init; } = new { };
    public object @Default { get; init; } = new { };

    public RangeConstraint(object min, object max, object @default)
    {
      Min = min;
      Max = max;
      Default = @default;
    }
  }
}
