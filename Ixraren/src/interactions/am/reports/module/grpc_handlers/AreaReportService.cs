/*
 * Serves area reports over gRPC: a streaming call turns the request's department, people and
 * region id lists into an AreaFilter, fetches one page of records from AmReportInteractor and
 * writes them in small messages, while a unary call returns aggregated statistics for departments
 * and regions. Both need the Read policy, and both log any failure and turn it into an Internal
 * RpcException, so clients get only a generic message.
 */
using Ixraren.Am.Reports;
using ixraren.data.am.module.reports.models;
using ixraren.interactions.am.reports.module.interactors;
using ixraren.interactions.am.reports.module.converters;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;


namespace ixraren.interactions.am.reports.module.grpc_handlers;

public class AreaReportService : AreaReportsStream.AreaReportsStreamBase
{
    private readonly ILogger _logger;
    private readonly AmReportInteractor _reportInteractor;
    
    /// <summary>
    /// Records per streamed message; e.g. 25 records go out as messages of 10, 10 and 5, then a
    /// separate completion message.
    /// </summary>
    private const int chunkSize = 10;


    public AreaReportService(ILogger<AreaReportService> logger, AmReportInteractor reportInteractor)
    {
        _logger = logger;
        _reportInteractor = reportInteractor;
    }
    

    [Authorize(Policy = "Read")]
    public override async Task StreamAreaInfoReport(GetAreaInfoRequest request, 
        IServerStreamWriter<GetAreaInfoResponse> responseStream, ServerCallContext context)
    {
        _logger.LogDebug(">>>>>> Report generate {0}", nameof(StreamAreaInfoReport));

        try
        {
            // A missing Area gives empty lists; an id that is not a GUID makes Guid.Parse throw
            // FormatException, which the catch below reports as Internal.
            var filter = new AreaFilter()
            {
                Departments = [.. request.Area?.DepartmentIds?.Select(Guid.Parse) ?? []],
                People = [.. request.Area?.PeopleIds?.Select(Guid.Parse) ?? []],
                Regions = [.. request.Area?.RegionIds?.Select(Guid.Parse) ?? []],
                
            };
        
            // Timestamp.ToDateTime gives UTC values; a request without StartDate, EndDate or Token
            // throws NullReferenceException here, also reported as Internal.
            var reportServiceResponse = await _reportInteractor.GetAreaInfo(
                filter, 
                from: request.StartDate.ToDateTime(),
                to: request.EndDate.ToDateTime(),
                request.Token.PageOffset,
                request.Token.PageSize);

            // Only the page the interactor returned is streamed, split in order; an empty page
            // sends no data messages, just the completion marker.
            foreach (var peopleChunk in reportServiceResponse.Records.Chunk(chunkSize))
            {

                var response = new GetAreaInfoResponse();
                foreach (var person in peopleChunk)
                {
                    response.People.Add(person.ToGrpc());
                }

                await responseStream.WriteAsync(response);
                
                // Cancellation is checked after each write, and returning here skips the
                // IsComplete message, so a client can tell a cut-off stream by that marker's
                // absence.
                if (context.CancellationToken.IsCancellationRequested)
                    return;
            }

            // Carries no records; it only signals that every chunk was sent.
            await responseStream.WriteAsync(new GetAreaInfoResponse { IsComplete = true });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Report generating error");
            // If chunks were already written, the stream ends with this status after partial data.
            throw new RpcException(new Status(StatusCode.Internal, "Couldn't generate report"));
        }
    }

    [Authorize(Policy = "Read")]
    public override async Task<GetDepartmentsAreaResponse> DepartmentsAreaReport(
        GetDepartmentsAreaRequest request, ServerCallContext context)
    {
        _logger.LogDebug(">>>>>> Report generate {0}", nameof(DepartmentsAreaReport));

        try
        {
            // Department ids come from the constraints; People stays empty because this request
            // has no person ids.
            var filter = new AreaFilter
            {
                Departments = [.. request.DepartmentConstraints?.Select(x => Guid.Parse(x.Id)) ?? []],
                People = [],
                Regions = [.. request.RegionIds?.Select(Guid.Parse) ?? []]
            };
        
            // The constraints go in a second time with their UseRecurse flags, so the interactor
            // gets both the plain id set and per-department recursion; unlike the streaming call,
            // the call's cancellation token is passed on.
            var reportServiceResponse = 
                await _reportInteractor.GetAreaStat(
                    filter,
                    [.. request.DepartmentConstraints?.Select(x => new DepartmentConstraint(Guid.Parse(x.Id), x.UseRecurse)) ?? []],
                    context.CancellationToken);

            return reportServiceResponse.ToGrpc();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Report generating error");
            throw new RpcException(new Status(StatusCode.Internal, "Couldn't generate report"));
        }
    }
}
