/*
 * Deletes DynamicChanges rows older than a configurable age, as a Quartz job that never runs two
 * instances at once. The age comes from the job's "archive_depth" data entry. If that value cannot
 * be parsed as a TimeSpan, the job logs a critical error and deletes nothing.
 */
using System.Threading.Tasks;
using ixraren.data.am.module.db;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;

namespace ixraren.data.am.module.workers;

[DisallowConcurrentExecution]
internal class DynamicChangesCleaning : IJob
{
    private readonly IDbContextFactory<DynamicContext> _dbContextFactory;
    private readonly ILogger _logger;

    public DynamicChangesCleaning(ILogger<DynamicChangesCleaning> logger, IDbContextFactory<DynamicContext> dbContextFactory)
    {
        _logger = logger;
        _dbContextFactory = dbContextFactory;
    }

    internal static JobKey Key => new("DynamicChangesCleaning");

    public async Task Execute(IJobExecutionContext context)
    {
        _logger.LogInformation("[{Key}] has started.", Key);

        var duration = context.MergedJobDataMap.GetString("archive_depth");
        // TryParse also fails when the entry is missing (null). A bare number counts as days, so
        // "30" gives thirty days.
        if (TimeSpan.TryParse(duration, out var result))
        {
            var until = DateTime.UtcNow.Add(-result);

            _logger.LogInformation("[{Key}] Clean older {until}", Key, until.ToString("O"));
            using var db = await _dbContextFactory.CreateDbContextAsync();
            // ExecuteDeleteAsync sends a single DELETE statement to the database without loading
            // any rows into the context.
            await db.DynamicChanges.Where(e => e.CreatedAt < until)
                .ExecuteDeleteAsync();
        }
        else
        {
            _logger.LogCritical("[{Key}] Timespan has errors: {0}", Key, duration);
        }
    }
}
