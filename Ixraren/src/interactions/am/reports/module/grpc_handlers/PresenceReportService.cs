/*
 * Streams presence reports for one region over gRPC in two variants that differ only in the
 * interactor query they call, GetPresenceInRegion or GetSimplePresenceInRegion. Each parses
 * department, people and region ids, fetches one page of records for the requested time range,
 * writes them ten per PresenceReportResponse, and ends with an IsComplete message unless the call
 * was cancelled. Both need the Read policy and, after logging, turn any failure into a generic
 * Internal RpcException.
 */
using Ixraren.Am.Reports;
using ixraren.data.am.module.reports.models;
using ixraren.interactions.am.reports.module.interactors;
using ixraren.interactions.am.reports.module.converters;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;




namespace ixraren.interactions.am.reports.module.grpc_handlers;

public class PresenceReportService : PresenceReportsStream.PresenceReportsStreamBase
{
    private readonly ILogger _logger;
    private readonly AmReportInteractor _reportInteractor;
    
    /// <summary>
    /// Records per streamed message, shared by both variants.
    /// </summary>
    private const int chunkSize = 10;

    public PresenceReportService(
        ILogger<PresenceReportService> logger, 
        AmReportInteractor reportInteractor)
    {
        _logger = logger;
        _reportInteractor = reportInteractor;
    }
    
    


    [Authorize(Policy = "Read")]
    public override async Task StreamPresenceReport(
        PresenceReportRequest request, 
        IServerStreamWriter<PresenceReportResponse> responseStream,
        ServerCallContext context)
    {
        try
        {
            var departmentsIds = request.DepartmentIds.Select(Guid.Parse).ToArray();
            var peopleIds = request.PeopleIds.Select(Guid.Parse).ToArray();
            // The region id is required: a value that is not a GUID throws before any message is
            // written, and the call fails as Internal.
            var regionId = Guid.Parse(request.RegionId);

            // Time range and paging come from StartDate, EndDate and Token; if any of them is
            // absent, a NullReferenceException is thrown here and caught below.
            var resp = await _reportInteractor.GetPresenceInRegion(
                new BaseFilter(departmentsIds, peopleIds),
                regionId,
                from: request.StartDate.ToDateTime(),
                to: request.EndDate.ToDateTime(),
                offset: request.Token.PageOffset,
                size: request.Token.PageSize);

            foreach (var peopleChunk in resp.Records.Chunk(chunkSize))
            {
                var report = new PresenceReportResponse();
                foreach (var person in peopleChunk)
                {
                    report.People.Add(person.ToGrpc());
                }

                await responseStream.WriteAsync(report);
                
                // Returning here skips the completion message, so a cancelled client sees no
                // IsComplete.
                if (context.CancellationToken.IsCancellationRequested)
                    return;
            }

            await responseStream.WriteAsync(new PresenceReportResponse { IsComplete = true });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Report generating error");
            throw new RpcException(new Status(StatusCode.Internal, "Couldn't generate report"));
        }
    }
    
    
    /// <summary>
    /// Takes the same request and returns the same response type as StreamPresenceReport, but the
    /// records come from the simple presence query.
    /// </summary>
    [Authorize(Policy = "Read")]
    public override async Task StreamSimplePresenceReport(
        PresenceReportRequest request, 
        IServerStreamWriter<PresenceReportResponse> responseStream,
        ServerCallContext context)
    {
        try
        {
            var departmentsIds = request.DepartmentIds.Select(Guid.Parse).ToArray();
            var peopleIds = request.PeopleIds.Select(Guid.Parse).ToArray();
            var regionId = Guid.Parse(request.RegionId);

            // The arguments match the full variant's, only written with names; just the interactor
            // method differs.
            var resp = await _reportInteractor.GetSimplePresenceInRegion(
                baseFilter: new BaseFilter(Departments: departmentsIds, People: peopleIds),
                regionId: regionId,
                from: request.StartDate.ToDateTime(),
                to: request.EndDate.ToDateTime(),
                offset: request.Token.PageOffset,
                size: request.Token.PageSize);

            // Each chunk is a Presence array of at most ten; e.g. 12 records give chunks of 10 and
            // 2.
            foreach (Presence[] peopleChunk in resp.Records.Chunk(chunkSize))
            {
                var report = new PresenceReportResponse();
                foreach (Presence person in peopleChunk)
                {
                    report.People.Add(person.ToGrpc());
                }

                await responseStream.WriteAsync(report);
                
                // As in the full variant, cancellation is seen only between writes and skips the
                // completion message.
                if (context.CancellationToken.IsCancellationRequested)
                    return;
            }

            // Carries no records; it only tells the client every chunk was sent.
            await responseStream.WriteAsync(new PresenceReportResponse { IsComplete = true });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Report generating error");
            // If chunks were already written, the client gets partial data followed by this error
            // status.
            throw new RpcException(new Status(StatusCode.Internal, "Couldn't generate report"));
        }
    }
}
