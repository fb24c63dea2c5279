/*
 * Forwards report and statistics requests to the injected report repository, adding no logic of
 * its own. Each paged method packs its date range, offset and size into a ReportFilter with a
 * ReportPageToken and passes it on with the caller's filter or region. Every method except
 * GetAreaStat passes CancellationToken.None, so those calls run to completion even if the caller
 * gives up.
 */
using ixraren.data.am.module.reports;
using ixraren.data.am.module.reports.models;

using Microsoft.Extensions.Logging;

namespace ixraren.interactions.am.reports.module.interactors;

public class AmReportInteractor
{
    private readonly ILogger _logger;
    private readonly IAmReportRepository _repository;


    public AmReportInteractor(
        ILogger<AmReportInteractor> logger,
        IAmReportRepository report)
    {
        _logger = logger;
        _repository = report;
    }


    /// <summary>
    /// Zero defaults for offset and size are passed through unchanged, so what a zero size means is
    /// up to the repository. For example, (filter, region, from, to) sends Offset 0 and Size 0.
    /// </summary>
    public async ValueTask<Report<Presence>> GetSimplePresenceInRegion(
        BaseFilter baseFilter, 
        Guid regionId,
        DateTime from,
        DateTime to,
        int offset = 0, 
        int size = 0)
    {
        return await _repository.ReportSimplePresence(baseFilter, regionId,
                new ReportFilter
                {
                    StartedTime = from,
                    EndedTime = to,
                    PageToken = new ReportPageToken
                    {
                        Offset = offset,
                        Size = size
                    }
                },
            CancellationToken.None);
    }


    /// <summary>
    /// Builds the same filter as GetSimplePresenceInRegion and differs only in calling
    /// ReportPresence instead of ReportSimplePresence.
    /// </summary>
    public async ValueTask<Report<Presence>> GetPresenceInRegion(
        BaseFilter baseFilter, 
        Guid regionId,
        DateTime from,
        DateTime to,
        int offset = 0, 
        int size = 0)
    {
        return await _repository.ReportPresence(baseFilter, regionId,
                new ReportFilter
                {
                    StartedTime = from,
                    EndedTime = to,
                    PageToken = new ReportPageToken
                    {
                        Offset = offset,
                        Size = size
                    }
                },
                CancellationToken.None);
    }


    /// <summary>
    /// Passages are not narrowed by region, only by the base filter and the time range.
    /// </summary>
    public async ValueTask<Report<PassageRecord>> GetPassages(
        BaseFilter baseFilter,
        DateTime from,
        DateTime to,
        int offset = 0,
        int size = 0)
    {
        return await _repository.ReportPassages(baseFilter,
                new ReportFilter
                {
                    StartedTime = from,
                    EndedTime = to,
                    PageToken = new ReportPageToken
                    {
                        Offset = offset,
                        Size = size
                    }
                },
                CancellationToken.None);
    }


    public async ValueTask<Report<PersonRecord>> GetAreaInfo(
        AreaFilter filter,
        DateTime from,
        DateTime to,
        int offset = 0,
        int size = 0)
    {
        // Builds the filter with its positional constructor, from and to first and then the page
        // token, rather than with an object initializer.
        return await _repository.ReportArea(filter,
                new ReportFilter(from, to, new ReportPageToken
                {
                    Offset = offset,
                    Size = size
                }),
                CancellationToken.None);
    }


    /// <summary>
    /// This is the only method that takes the caller's cancellation token, and it has no time range
    /// or paging.
    /// </summary>
    public async ValueTask<Stat<DepartmentStat>> GetAreaStat(
        AreaFilter filter,
        DepartmentConstraint[] constraints,
        CancellationToken token)
    {
        return await _repository.StatArea(filter, constraints, token);
    }


    /// <summary>
    /// The audit report takes no base filter, so only the time range and the page limit what it
    /// returns.
    /// </summary>
    public async ValueTask<Report<AuditInfo>> GetAudit(
        DateTime from,
        DateTime to,
        int offset = 0,
        int size = 0)
    {
        return await _repository.ReportAudit(
                new ReportFilter
                {
                    StartedTime = from,
                    EndedTime = to,
                    PageToken = new ReportPageToken
                    {
                        Offset = offset,
                        Size = size
                    }
                },
            CancellationToken.None);
    }
}
