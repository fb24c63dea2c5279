/*
 * Async report queries, each taking a CancellationToken. They cover presence in a region (full and
 * simple), passages, a PersonRecord report for an area, audit entries, and per-department
 * statistics for an area limited by DepartmentConstraint values.
 */
using ixraren.data.am.module.reports.models;

namespace ixraren.data.am.module.reports;

public interface IAmReportRepository
{
    Task<Report<Presence>> ReportPresence(BaseFilter baseFilter, Guid regionId,
        ReportFilter filter,
        CancellationToken token);

    Task<Report<Presence>> ReportSimplePresence(BaseFilter baseFilter, Guid regionId,
        ReportFilter filter,
        CancellationToken token);

    Task<Report<PassageRecord>> ReportPassages(BaseFilter baseFilter,
        ReportFilter filter,
        CancellationToken token);

    /// <summary>
    /// Here filter is the AreaFilter and baseFilter is the ReportFilter, unlike the other methods.
    /// </summary>
    Task<Report<PersonRecord>> ReportArea(AreaFilter filter, ReportFilter baseFilter,
        CancellationToken token);

    Task<Report<AuditInfo>> ReportAudit(ReportFilter filter, CancellationToken token);

    Task<Stat<DepartmentStat>> StatArea(AreaFilter filter,
        DepartmentConstraint[] constraints,
        CancellationToken token);
}
