/*
 * A value record bundling a start time, an end time and a paging token, with no check that start
 * precedes end.
 */
namespace ixraren.data.am.module.reports.models
{
  public record struct ReportFilter(DateTime StartedTime, DateTime EndedTime, ReportPageToken PageToken);
}
