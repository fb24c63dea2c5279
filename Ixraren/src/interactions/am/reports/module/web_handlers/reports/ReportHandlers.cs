/*
 * Maps the presence report endpoints under /am/reports/presence/ in full and simple variants. The
 * full variant calls GetPresenceInRegion and the simple one calls GetSimplePresenceInRegion on
 * AmReportInteractor, with identical arguments. Each variant can target one department by route
 * id, taking the date window and paging from the query string, or a list of people posted in the
 * body with their region, dates and paging.
 */
using ixraren.interactions.am.reports.module.interactors;
using Microsoft.AspNetCore.Mvc;
using ixraren.data.am.module.reports.models;
using ixraren.interactions.am.reports.module.web_handlers.models;

namespace ixraren.interactions.am.reports.module.web_handlers.reports;
	
public static class ReportHandlers
{
    public static WebApplication AddPresenceReports(this WebApplication app)
    {
        var presenceReports = app.MapGroup("/am/reports/presence/").WithTags("Presence");

        presenceReports.MapGet("departments/{id}",
          (HttpContext httpContext, AmReportInteractor interactor,
              Guid id, Guid regionId,
              [FromQuery] DateTime? from, [FromQuery] DateTime? to, 
              [FromQuery] int? offset, [FromQuery] int? size) 
              =>
          {
              // When either date is missing, both fall back to the previous calendar month, so a
              // request that supplies only from still gets the default window.
              if (from == null || to == null)
              {
                  DateTime date = DateTime.UtcNow.AddMonths(-1);
                  from = new DateTime(date.Year, date.Month, 1).ToUniversalTime();
                  to = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), 23, 59,59).ToUniversalTime();
              }

              // The route id is the only entry in the filter's first list and the second list
              // stays empty, the reverse of the people routes below.
              var filter = new BaseFilter([id], []);
              return interactor.GetPresenceInRegion(filter, regionId, from.Value, to.Value, offset ?? 0, size ?? 0);
          });
        
        // Body values go to the interactor unchanged, with no default window and no zero fallback
        // for paging.
        presenceReports.MapPost("people",
            (HttpContext httpContext, AmReportInteractor interactor, [FromBody] PeopleRegionRequest request) =>
            {
                var filter = new BaseFilter([], request.PersonIDS);
                return interactor.GetPresenceInRegion(filter, request.RegionId, request.From, 
                    request.To, request.Offset, request.Size);
            });

        presenceReports.MapGet("simple/departments/{id}",
            (HttpContext httpContext, AmReportInteractor interactor,
                Guid id, Guid regionId,
                [FromQuery] DateTime? from, [FromQuery] DateTime? to, 
                [FromQuery] int? offset, [FromQuery] int? size) 
                =>
            {
                if (from == null || to == null)
                {
                    DateTime date = DateTime.UtcNow.AddMonths(-1);
                    from = new DateTime(date.Year, date.Month, 1).ToUniversalTime();
                    to = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), 23, 59,59).ToUniversalTime();
                }

                var filter = new BaseFilter([id], []);
                return interactor.GetSimplePresenceInRegion(filter, regionId, from.Value, to.Value, offset ?? 0, size ?? 0);
            });
        
        presenceReports.MapPost("simple/people",
            (HttpContext httpContext, AmReportInteractor interactor, [FromBody] PeopleRegionRequest request) =>
            {
                // This builds the same person filter as the full people route, only feeding the
                // simple report.
                var filter = new BaseFilter([], request.PersonIDS);
                return interactor.GetSimplePresenceInRegion(filter, request.RegionId, request.From, 
                    request.To, request.Offset, request.Size );
            });
        
        return app;
    }
}
