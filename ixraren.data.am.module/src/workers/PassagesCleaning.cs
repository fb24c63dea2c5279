/*
 * Deletes PassageLogs rows in AmContext whose CreatedAt is older than the job's "archive_depth"
 * TimeSpan, counted back from the current UTC time. If the value does not parse, the job logs a
 * critical error and leaves the table untouched.
 */
using System.Threading.Tasks;
using ixraren.data.am.module.db;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Quartz;

namespace ixraren.data.am.module.workers;

internal class PassagesCleaning : IJob
{
    private readonly IDbContextFactory<AmContext> _amContext;
    private readonly ILogger _logger;

    public PassagesCleaning(ILogger<PassagesCleaning> logger, IDbContextFactory<AmContext> amContext)
    {
        _logger = logger;
        _amContext = amContext;
    }

    internal static JobKey Key => new("PassagesCleaning");

    public async Task Execute(IJobExecutionContext context)
    {
        _logger.LogInformation("[{Key}] has started.", Key);

        var duration = context.MergedJobDataMap.GetString("archive_depth");
        if (TimeSpan.TryParse(duration, out var result))
        {
            // For example, an archive_depth of "1.12:00:00" removes rows created more than a day
            // and a half before now.
            var until = DateTime.UtcNow.Add(-result);

            _logger.LogInformation("[{Key}] Clean older {until}", Key, until);
            using var db = await _amContext.CreateDbContextAsync();
            await db.PassageLogs.Where(e => e.CreatedAt < until)
                .ExecuteDeleteAsync();
        }
        else
        {
            _logger.LogCritical("[{Key}] Timespan has errors: {0}", Key, duration);
        }
    }
}
