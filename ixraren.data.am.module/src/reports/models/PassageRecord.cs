/*
 * A flat value record for one passage row, holding department, reader, person name parts, entry
 * and exit region names, and the time.
 */
namespace ixraren.data.am.module.reports.models
{
  public record struct PassageRecord(
      Guid DepartmentId, string DepartmentName, string ReaderUid,
      Guid PersonId, string Name, string Surname, string Patronymic,
      string EnterRegionName, string ExitRegionName, DateTime PassageTime
  );
}
