/*
 * Maps three endpoints under /am/reports/regions/, and all of them call GetAreaInfo. They differ
 * only in which AreaFilter array carries the IDs. The GET routes fall back to the last 30 days in
 * UTC and zero paging when query values are missing.
 */
using ixraren.data.am.module.reports;
using ixraren.data.am.module.reports.models;
using ixraren.interactions.am.reports.module.interactors;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;

namespace ixraren.interactions.am.reports.module.web_handlers.reports;

public static class ReportRegionHandlers
{
    public static WebApplication AddRegionReports(
        this WebApplication app)
    {
        var group = app.MapGroup("/am/reports/regions/")
            .WithTags("Regions");

        // The route id goes into the third AreaFilter array. For example, GET
        // /am/reports/regions/{id}?size=50 queries from UtcNow minus 30 days to UtcNow, with
        // offset 0 and size 50.
        group.MapGet("{id}", static (
            Guid id,
            HttpContext httpContext,
            AmReportInteractor interactor, 
            [FromQuery] DateTime? from, 
            [FromQuery] DateTime? to, 
            [FromQuery] int? offset, 
            [FromQuery] int? size) => interactor.GetAreaInfo(
                new AreaFilter([], [], [id]), 
                from ?? DateTime.UtcNow.AddDays(-30), 
                to ?? DateTime.UtcNow, 
                offset ?? 0, 
                size ?? 0
            )
        );

        // The same defaults apply as on the route above, but the id fills the first AreaFilter
        // array.
        group.MapGet("departments/{id}", static (
            Guid id,
            HttpContext httpContext,
            AmReportInteractor interactor, 
            [FromQuery] DateTime? from, 
            [FromQuery] DateTime? to, 
            [FromQuery] int? offset, 
            [FromQuery] int? size) => interactor.GetAreaInfo(
                new AreaFilter([id], [], []), 
                from ?? DateTime.UtcNow.AddDays(-30), 
                to ?? DateTime.UtcNow, 
                offset ?? 0, 
                size ?? 0
            )
        );

        // The person IDs fill the second AreaFilter array. The range and paging come straight from
        // the body, with no 30-day fallback.
        group.MapPost("people", static (
            HttpContext httpContext,
            AmReportInteractor interactor, 
            [FromBody] models.PeopleRequest request) => interactor.GetAreaInfo(
                new AreaFilter([], request.PersonIDS, []), 
                request.From, 
                request.To, 
                request.Offset, 
                request.Size
            )
        );

        return app;
    }
}
