/*
 * Maps three passage report endpoints that all call AmReportInteractor.GetPassages and differ only
 * in the filter they build. One uses an empty filter for all passages, one takes a single
 * department from the route, and one takes a person list posted in the body. The GET routes fall
 * back to the previous calendar month when a date bound is absent, while the POST route passes its
 * body values through unchanged.
 */
using ixraren.data.am.module.reports.models;
using ixraren.interactions.am.reports.module.interactors;
using ixraren.interactions.am.reports.module.web_handlers.models;
using Microsoft.AspNetCore.Mvc;

namespace ixraren.interactions.am.reports.module.web_handlers.reports;
	
public static class PassagesHandlers
{
    
    public static WebApplication AddPassageReports(this WebApplication app)
    {
        var passageReports = app.MapGroup("/am/reports/passages/").WithTags("Passages");

        passageReports.MapGet("", (HttpContext httpContext,
            AmReportInteractor interactor, 
            [FromQuery] DateTime? from, [FromQuery] DateTime? to, 
            [FromQuery] int? offset, [FromQuery] int? size) =>
            {
                if (from == null || to == null)
                {
                   // The default window runs from day 1 at 00:00:00 to the month's last day at
                   // 23:59:59. Both values have unspecified kind, so ToUniversalTime treats them
                   // as server local time and shifts them by its offset.
                   DateTime date = DateTime.UtcNow.AddMonths(-1);
                   from = new DateTime(date.Year, date.Month, 1).ToUniversalTime();
                   to = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), 23, 59,59).ToUniversalTime();
                }
                
                // Both filter lists are empty, so this route applies no department or person
                // restriction of its own.
                var filter = new BaseFilter([], []);
                return interactor.GetPassages(filter, from.Value, to.Value, offset ?? 0, size ?? 0);
            }
        );

        // The {id} segment has to bind to the Guid parameter, which restricts the report to that
        // single department.
        passageReports.MapGet("departments/{id}",
         (HttpContext httpContext, Guid id, AmReportInteractor interactor,
             [FromQuery] DateTime? from, [FromQuery] DateTime? to, 
             [FromQuery] int? offset, [FromQuery] int? size) =>
         {
             if (from == null || to == null)
             {
                 DateTime date = DateTime.UtcNow.AddMonths(-1);
                 from = new DateTime(date.Year, date.Month, 1).ToUniversalTime();
                 to = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), 23, 59,59).ToUniversalTime();
             }

             var filter = new BaseFilter {Departments = [id], People = []};
             return interactor
                 .GetPassages(filter, from.Value, to.Value, offset ?? 0, size ?? 0);
         }
        );
        
        // No defaulting happens here: the dates, offset and size come straight from the request
        // body.
        passageReports.MapPost("people", 
            (HttpContext httpContext, 
                AmReportInteractor interactor, 
                [FromBody] PeopleRequest PeopleRequest) =>
        {
            var filter = new BaseFilter{People = PeopleRequest.PersonIDS, Departments = []};
            return interactor.GetPassages(filter, PeopleRequest.From, 
                PeopleRequest.To, PeopleRequest.Offset, PeopleRequest.Size);
        });
        
        return app;
    }
}
