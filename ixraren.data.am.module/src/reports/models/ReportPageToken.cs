/*
 * A paging window given as an integer offset and size, neither of which is range-checked here.
 */
namespace ixraren.data.am.module.reports.models
{
  public record struct ReportPageToken(int Offset, int Size) { }
}
