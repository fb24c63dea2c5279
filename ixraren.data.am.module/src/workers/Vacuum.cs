/*
 * Runs a raw VACUUM statement against the AmContext database as a Quartz job. The statement runs
 * synchronously. Any exception is logged and swallowed, so the job still completes normally and no
 * error reaches the scheduler.
 */
using System.Threading.Tasks;
using ixraren.data.am.module.db;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Quartz;

namespace ixraren.data.am.module.workers;

internal class Vacuum : IJob
{
    private readonly IDbContextFactory<AmContext> _amContext;
    private readonly ILogger _logger;

    public Vacuum(ILogger<Vacuum> logger, IDbContextFactory<AmContext> amContext)
    {
        _logger = logger;
        _amContext = amContext;
    }

    internal static JobKey Key => new("Vacuum");

    public async Task Execute(IJobExecutionContext ctx)
    {
        _logger.LogInformation("[{Key}] has started.", Key);

        // The cancellation token reaches only the creation of the context, not the VACUUM
        // statement itself.
        using var db = await _amContext.CreateDbContextAsync(ctx.CancellationToken);
        try
        {
            db.Database.ExecuteSqlRaw("VACUUM");
            _logger.LogInformation("[{Key}] has finished.", Key);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Vacuum failed");
        }
    }
}
