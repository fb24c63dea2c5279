/*
 * A value-type record of three Guid arrays, whose equality compares array references rather than
 * contents.
 */
namespace ixraren.data.am.module.reports.models
{
  public record struct AreaFilter(
    Guid[] Departments, Guid[] People, Guid[] Regions
  );
}
