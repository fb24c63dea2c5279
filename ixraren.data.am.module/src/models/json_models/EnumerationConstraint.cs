/*
 * Allowed values as named items, plus a default.
 */
using System;

namespace ixraren.data.am.module.models.json_models
{
  public readonly record struct EnumerationConstraint
  {
    /// <summary>
    /// Calling this constructor applies the initializers, while default(EnumerationConstraint)
    /// skips them and leaves Items null.
    /// </summary>
    public EnumerationConstraint()
    {
    }

    public EnumerationItem[] Items { get; init; } = Array.Empty<EnumerationItem>();
    public object @Default { get; init; } = new { };

    public EnumerationConstraint(EnumerationItem[] items, object @default)
    {
      Items = items;
      Default = @default;
    }
  }
}
