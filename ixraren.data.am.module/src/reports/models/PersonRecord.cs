/*
 * A flat value record that joins one person with department and region ids, their names, and a
 * single timestamp.
 */
namespace ixraren.data.am.module.reports.models
{
  public record struct PersonRecord(
      Guid RegionId, Guid PersonId, Guid DepartmentId,
      string Name, string Surname, string Patronymic,
      string DepartmentName, string RegionName,
      DateTime Time
  );
}
