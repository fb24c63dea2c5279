/*
 * An immutable value record that pairs a change type and two user names with their creation and
 * update times.
 */
namespace ixraren.data.am.module.reports.models
{
  public record struct AuditInfo(
      string ChangesType, string WhoCreated, string WhoUpdated, DateTime WasCreated, DateTime WasUpdated
  );
}
