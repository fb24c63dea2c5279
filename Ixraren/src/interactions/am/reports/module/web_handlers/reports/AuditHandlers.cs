/*
 * Registers the audit report endpoint under /am/reports/audit/. It turns optional query parameters
 * into a UTC date window and paging values, passes them to AmReportInteractor.GetAudit and returns
 * its result as the response.
 */
using ixraren.interactions.am.reports.module.interactors;
using ixraren.data.am.module.reports.models;
using Microsoft.AspNetCore.Mvc;

namespace ixraren.interactions.am.reports.module.web_handlers.reports;
	
public static class AuditHandlers 
{
    
    public static WebApplication AddAuditReports(this WebApplication app)
    {
        var auditReports = app.MapGroup("/am/reports/audit/").WithTags("Audit");

        auditReports.MapGet("", (HttpContext httpContext, 
            AmReportInteractor interactor, 
            [FromQuery] DateTime? from, [FromQuery] DateTime? to, 
            [FromQuery] int? offset, [FromQuery] int? size) =>
            {
                // If either bound is missing, both are replaced, so a lone from or to is ignored.
                // The window becomes the whole previous calendar month; for example, in January it
                // spans December of the prior year.
                if (from == null || to == null)
                {
                   DateTime date = DateTime.UtcNow.AddMonths(-1);
                   from = new DateTime(date.Year, date.Month, 1).ToUniversalTime();
                   to = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), 23, 59,59).ToUniversalTime();
                }
                
                // The null-forgiving operators hold because the block above leaves both bounds
                // set; missing offset and size are passed as 0.
                return interactor.GetAudit(from!.Value, to!.Value, offset ?? 0, size ?? 0);
            }
        );
		
        return app;
    }
}
