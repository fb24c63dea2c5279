/*
 * Streams a passages report over gRPC under the Read policy: parses department and people ids,
 * asks AmReportInteractor for one page of passages between the request's start and end timestamps,
 * and writes them ten per PassagesInfoResponse, ending with an IsComplete message. Any failure is
 * logged and sent to the client as a generic Internal status.
 */
using Ixraren.Am.Reports;
using ixraren.data.am.module.reports.models;
using ixraren.interactions.am.reports.module.interactors;
using ixraren.interactions.am.reports.module.converters;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;



namespace ixraren.interactions.am.reports.module.grpc_handlers;

public class DepartmentPassagesReportService : PassageReportsStream.PassageReportsStreamBase
{
    private readonly ILogger _logger;
    private readonly AmReportInteractor _reportInteractor;
    
    private const int chunkSize = 10;

    public DepartmentPassagesReportService(
        ILogger<DepartmentPassagesReportService> logger, 
        AmReportInteractor reportInteractor)
    {
        _logger = logger;
        _reportInteractor = reportInteractor;
    }



    [Authorize(Policy = "Read")]
    public override async Task StreamPassagesReport(
        DepartmentPassagesRequest request, 
        IServerStreamWriter<PassagesInfoResponse> responseStream,
        ServerCallContext context)
    {
        try
        {
            // An id that is not a GUID throws here and ends as Internal; empty lists give empty
            // arrays in the filter.
            var departmentIds = request.DepartmentIds.Select(Guid.Parse).ToArray();
            var peopleIds = request.PeopleIds.Select(Guid.Parse).ToArray();

            
            // Offset and size are passed on as given, so each call streams one page; the client
            // requests later pages by repeating the call with another PageOffset.
            var resp = await _reportInteractor.GetPassages(
                new BaseFilter(departmentIds, peopleIds),
                from: request.StartDate.ToDateTime(),
                to: request.EndDate.ToDateTime(),
                offset: request.Token.PageOffset,
                size: request.Token.PageSize);

            // E.g. 23 passages go out as messages of 10, 10 and 3.
            foreach (var peopleChunk in resp.Records.Chunk(chunkSize))
            {
                var report = new PassagesInfoResponse();
                foreach (var person in peopleChunk)
                {
                    report.Passages.Add(person.ToGrpc());
                }

                await responseStream.WriteAsync(report);
                
                // Returning here skips the completion message, so a cancelled client sees no
                // IsComplete.
                if (context.CancellationToken.IsCancellationRequested)
                    return;
            }

            await responseStream.WriteAsync(new PassagesInfoResponse { IsComplete = true });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Report generating error");
            // A failure after some writes ends the stream with this status after partial data.
            throw new RpcException(new Status(StatusCode.Internal, "Couldn't generate report"));
        }
    }
}
