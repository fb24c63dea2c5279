/*
 * Stores entity changes as JSON rows in the DynamicChanges table and serves them back either as a
 * per-subscription feed or as a date-range query. Push serializes each old/new pair, tags it with
 * its runtime type name and a transaction hash, prunes rows older than five days, and schedules
 * the thumbnail job when a Photo change is stored. GetUpdates with a Guid keeps an in-memory
 * cursor per subscription in _requests and a last-read time in _lastRead. Push drops subscriptions
 * that have gone ten minutes without a read. Both readers page the rows and turn each one back
 * into a typed output through Convert, which picks the target property from the stored type name.
 */
using AutoMapper;
using ixraren.boilerplate.common.module;
using ixraren.data.am.module.db;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;
using System.Collections.Concurrent;
using System.Text.Json;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.data.am.module.workers;
using ixraren.lib.draw;

namespace ixraren.data.am.module.repositories;

/// <summary>
/// Subscription cursors live only in this instance's dictionaries, so they last as long as the
/// instance does; an id with no entry is treated as new on its next read.
/// </summary>
internal class TrackingRepository(
    IMapper mapper,
    ILogger<TrackingRepository> logger,
    IDbContextFactory<DynamicContext> dbContextFactory,
    ISchedulerFactory scheduler,
    IGrpcContext grpcContext
) : ITrackingRepository
{
    private readonly ISchedulerFactory _schedulerFactory = scheduler;
    private readonly IMapper _mapper = mapper;
    private readonly ILogger _logger = logger;
    private readonly IDbContextFactory<DynamicContext> _dbContextFactory = dbContextFactory;
    private readonly IGrpcContext _grpcContext = grpcContext;
    /// <summary>
    /// Cursor per subscription id: the CreatedAt of the newest change already delivered, or the
    /// registration time before any delivery. Push removes entries for expired subscriptions.
    /// </summary>
    private ConcurrentDictionary<Guid, DateTimeOffset> _requests = [];
    /// <summary>
    /// Time of the last read per subscription, used by Push to expire subscriptions unread for 10 minutes.
    /// </summary>
    private ConcurrentDictionary<Guid, DateTimeOffset> _lastRead = [];

    /// <summary>
    /// Turns a stored row back into a pair: each JSON side is read as the entity type T2 and then
    /// mapped to the output type T. A null column, written by Serialize for a missing side, gives
    /// default(T2), which is still handed to the mapper.
    /// </summary>
    private Changes<T> Deserialize<T, T2>(DynamicChanges dynamicChanges)
    {
        T2? oldOne = dynamicChanges.OldOne is null ? default(T2)
            : JsonSerializer.Deserialize<T2>(dynamicChanges.OldOne);
        T2? newOne = dynamicChanges.NewOne is null ? default(T2)
            : JsonSerializer.Deserialize<T2>(dynamicChanges.NewOne);

        return new Changes<T>(
            _mapper.Map<T>(oldOne),
            _mapper.Map<T>(newOne)
        );
    }

    /// <summary>
    /// Picks the wrapper property from ChangeType, which Push fills with the runtime class name, so
    /// a stored name must match a case here to come back typed. An unmatched name yields a wrapper
    /// holding only TransactionHash.
    /// </summary>
    private ChangesWrapper Convert(DynamicChanges dynamicChanges)
    {
        ChangesWrapper result = new ChangesWrapper();
        // Rows written by one Push call share this hash, so a reader can group them.
        result.TransactionHash = dynamicChanges.TransactionHash;

        switch (dynamicChanges.ChangeType)
        {
            case nameof(Department):
                result.Department = Deserialize<DepartmentOutput, Department>(dynamicChanges);
                break;
            case nameof(AccessPoint):
                result.AccessPoint = Deserialize<AccessPointOutput, AccessPoint>(dynamicChanges);
                break;
            case nameof(Identifier):
                result.Identifier = Deserialize<IdentifierOutput, Identifier>(dynamicChanges);
                break;
            case nameof(Biometric):
                result.Biometric = Deserialize<BiometricOutput, Biometric>(dynamicChanges);
                break;
            case nameof(AccessLevel):
                result.AccessLevel = Deserialize<LevelOutput, AccessLevel>(dynamicChanges);
                break;
            case nameof(Person):
                result.Person = Deserialize<PersonOutput, Person>(dynamicChanges);
                break;
            case nameof(Photo):
                result.Photo = Deserialize<PhotoOutput, Photo>(dynamicChanges);
                break;
            case nameof(Vehicle):
                result.Vehicle = Deserialize<VehicleOutput, Vehicle>(dynamicChanges);
                break;
            case nameof(Timezone):
                result.Timezone = Deserialize<TimezoneOutput, Timezone>(dynamicChanges);
                break;
            case nameof(TimezoneShiftworkInterval):
                result.ShiftInterval = Deserialize<ShiftScheduleOutput, TimezoneShiftworkInterval>(dynamicChanges);
                break;
            case nameof(TimezoneInterval):
                result.Interval = Deserialize<TimezoneIntervalOutput, TimezoneInterval>(dynamicChanges);
                break;
            case nameof(PinCode):
                result.PinCode = Deserialize<PinCodeOutput, PinCode>(dynamicChanges);
                break;
            case nameof(DepartmentLevel):
                result.DepartmentLevel = Deserialize<DepartmentLevelOutput, DepartmentLevel>(dynamicChanges);
                break;
            case nameof(IdentifierLevel):
                result.IdentifierLevel = Deserialize<IdentifierLevelOutput, IdentifierLevel>(dynamicChanges);
                break;
            case nameof(BiometricLevel):
                result.BiometricLevel = Deserialize<BiometricLevelOutput, BiometricLevel>(dynamicChanges);
                break;
            case nameof(PersonLevel):
                result.PersonLevel = Deserialize<PersonLevelOutput, PersonLevel>(dynamicChanges);
                break;
            case nameof(ThumbnailPhoto):
                result.Thumbnail = Deserialize<ThumbnailOutput, ThumbnailPhoto>(dynamicChanges);
                break;
            case nameof(Region):
                result.Region = Deserialize<RegionOutput, Region>(dynamicChanges);
                break;
            case nameof(PropertyCategory):
                result.PropertyCategory = Deserialize<PropertyCategoryOutput, PropertyCategory>(dynamicChanges);
                break;
            // For every property-schema type the row is decoded twice, filling both the
            // type-specific property and the shared PropertySchema, so a reader can use either
            // one.
            case nameof(DepartmentPropertySchema):
                result.DepartmentPropertySchema = Deserialize<PropertySchemaOutput, DepartmentPropertySchema>(dynamicChanges);
                result.PropertySchema = Deserialize<PropertySchemaOutput, DepartmentPropertySchema>(dynamicChanges);
                break;
            case nameof(DepartmentProperty):
                result.DepartmentProperty = Deserialize<EntryPropertyOutput, DepartmentProperty>(dynamicChanges);
                break;
            case nameof(PersonPropertySchema):
                result.PersonPropertySchema = Deserialize<PropertySchemaOutput, PersonPropertySchema>(dynamicChanges);
                result.PropertySchema = Deserialize<PropertySchemaOutput, PersonPropertySchema>(dynamicChanges);
                break;
            case nameof(PersonProperty):
                result.PersonProperty = Deserialize<EntryPropertyOutput, PersonProperty>(dynamicChanges);
                break;
            case nameof(LevelPropertySchema):
                result.LevelPropertySchema = Deserialize<PropertySchemaOutput, LevelPropertySchema>(dynamicChanges);
                result.PropertySchema = Deserialize<PropertySchemaOutput, LevelPropertySchema>(dynamicChanges);
                break;
            case nameof(LevelProperty):
                result.LevelProperty = Deserialize<EntryPropertyOutput, LevelProperty>(dynamicChanges);
                break;
            case nameof(IdentifierPropertySchema):
                result.IdentifierPropertySchema = Deserialize<PropertySchemaOutput, IdentifierPropertySchema>(dynamicChanges);
                result.PropertySchema = Deserialize<PropertySchemaOutput, IdentifierPropertySchema>(dynamicChanges);
                break;
            case nameof(IdentifierProperty):
                result.IdentifierProperty = Deserialize<EntryPropertyOutput, IdentifierProperty>(dynamicChanges);
                break;
            case nameof(AccessPointPropertySchema):
                result.AccessPointPropertySchema = Deserialize<PropertySchemaOutput, AccessPointPropertySchema>(dynamicChanges);
                result.PropertySchema = Deserialize<PropertySchemaOutput, AccessPointPropertySchema>(dynamicChanges);
                break;
            case nameof(AccessPointProperty):
                result.AccessPointProperty = Deserialize<EntryPropertyOutput, AccessPointProperty>(dynamicChanges);
                break;
            case nameof(TimezonePropertySchema):
                result.TimezonePropertySchema = Deserialize<PropertySchemaOutput, TimezonePropertySchema>(dynamicChanges);
                result.PropertySchema = Deserialize<PropertySchemaOutput, TimezonePropertySchema>(dynamicChanges);
                break;
            case nameof(TimezoneProperty):
                result.TimezoneProperty = Deserialize<EntryPropertyOutput, TimezoneProperty>(dynamicChanges);
                break;
            case nameof(TimezoneIntervalPropertySchema):
                result.TimezoneIntervalPropertySchema = Deserialize<PropertySchemaOutput, TimezoneIntervalPropertySchema>(dynamicChanges);
                result.PropertySchema = Deserialize<PropertySchemaOutput, TimezoneIntervalPropertySchema>(dynamicChanges);
                break;
            case nameof(TimezoneIntervalProperty):
                result.TimezoneIntervalProperty = Deserialize<EntryPropertyOutput, TimezoneIntervalProperty>(dynamicChanges);
                break;
            case nameof(TimezoneShiftworkIntervalPropertySchema):
                result.TimezoneShiftworkIntervalPropertySchema = Deserialize<PropertySchemaOutput, TimezoneShiftworkIntervalPropertySchema>(dynamicChanges);
                result.PropertySchema = Deserialize<PropertySchemaOutput, TimezoneShiftworkIntervalPropertySchema>(dynamicChanges);
                break;
            case nameof(TimezoneShiftworkIntervalProperty):
                result.TimezoneShiftworkIntervalProperty = Deserialize<EntryPropertyOutput, TimezoneShiftworkIntervalProperty>(dynamicChanges);
                break;
            case nameof(RegionPersonLink):
                result.RegionPersonLink = Deserialize<RegionPersonLinkOutput, RegionPersonLink>(dynamicChanges);
                break;
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// Cursor-based read for one subscription id: returns changes stored strictly after the
    /// subscription's cursor, then moves the cursor to the time of the last returned change.
    /// </summary>
    public async ValueTask<ChangesResponse> GetUpdates(ChangesRequest<Guid> request, CancellationToken token)
    {
        // Stamped before anything else, so even a read that fails later counts as activity for the
        // ten-minute expiry in Push.
        _lastRead[request.Request] = DateTimeOffset.UtcNow;
        // A first read, or one after expiry, registers the cursor at the current time, so changes
        // stored before registration are never delivered to this id; such a call returns only rows
        // stored after that moment.
        if (!_requests.TryGetValue(request.Request, out DateTimeOffset dt))
        {
            dt = DateTimeOffset.UtcNow;
            _requests[request.Request] = dt;
            _logger.LogDebug("Reg new subscription {Request}", request.Request);
        }

        using DynamicContext db = await _dbContextFactory.CreateDbContextAsync(token);

        // A PageSize of 0 means the default of 30.
        var size = request.Token.PageSize != 0 ? request.Token.PageSize : 30;
        // Id breaks ties between rows with the same CreatedAt, giving a stable order for the
        // same-time tail below. The bound is strict, so a page must never end partway through a
        // timestamp.
        IQueryable<DynamicChanges> total = db.DynamicChanges.AsNoTracking().OrderBy(x => x.CreatedAt).ThenBy(x => x.Id)
            .Where(x => x.CreatedAt > dt);

        // Includes wins over Excludes when both are set, and an empty array in either means no
        // filtering. For example, Includes = ["Person"] returns only Person rows whatever Excludes
        // holds.
        if (request.Includes is not null)
        {
            total = total.Where(x => request.Includes.Length == 0 || request.Includes.Contains(x.ChangeType));
        }
        else if (request.Excludes is not null)
        {
            total = total.Where(x => request.Excludes.Length == 0 || !request.Excludes.Contains(x.ChangeType));
        }

        // Counts every pending match, not just this page. ActualSize minus the changes delivered
        // tells the caller how much is still waiting.
        int remains = total.Count();
        var page = await total.Take(size).ToArrayAsync(token);
        // The cursor moves past the page's last time, so the rest of the changes stored at that
        // same time come with this page.
        if (page.Length == size)
        {
            var last = page[^1].CreatedAt;
            // Example: with size 3 and rows at t1, t2, t2, t2, t2, the page is t1, t2, t2; two of
            // them are at t2, so Skip(2) over the four t2 rows adds the last two, and the page
            // holds 5.
            page = [.. page, .. await total.Where(x => x.CreatedAt == last).Skip(page.Count(x => x.CreatedAt == last)).ToArrayAsync(token)];
        }

        // ActualSize is counted before paging, so it includes this page and any rows added by the
        // same-time extension.
        ResponseChangeToken responseToken = new ResponseChangeToken()
        {
            ActualSize = remains,
            RequestedSize = size,
        };

        // The cursor advances only when something was returned. Every read refreshes the
        // subscription's last-read time, which keeps an active subscription from expiring.
        if (remains is not 0)
        {
            // The query is ordered by CreatedAt, so the last element carries the latest time in
            // the page.
            _requests[request.Request] =
                page.Last().CreatedAt;
            _logger.LogDebug("Request {Request} from {dt}", request.Request, dt);
        }

        List<ChangesWrapper> changes = new List<ChangesWrapper>();
        // Each row is decoded by Convert, and the query order is kept.
        changes.AddRange(page.Select(Convert));

        ChangesResponse response = new ChangesResponse(responseToken, changes);
        return response;
    }

    /// <summary>
    /// Stateless range read that touches no subscription or cursor. Both bounds are exclusive and
    /// are compared after ToUniversalTime on CreatedAt. Only the first page of the range is read,
    /// with no offset and no same-time extension, while ActualSize gives the full count in the
    /// range.
    /// </summary>
    public async ValueTask<ChangesResponse> GetUpdates(ChangesRequest<DateRange> request, CancellationToken token)
    {
        using DynamicContext db = await _dbContextFactory.CreateDbContextAsync(token);
        var size = request.Token.PageSize != 0 ? request.Token.PageSize : 30;
        IQueryable<DynamicChanges> total = db.DynamicChanges.AsNoTracking().OrderBy(x => x.CreatedAt)
            .Where(x => x.CreatedAt.ToUniversalTime() > request.Request.StartedAt &&
                        x.CreatedAt.ToUniversalTime() < request.Request.EndedAt);

        if (request.Includes is not null)
        {
            total = total.Where(x => request.Includes.Length == 0 || request.Includes.Contains(x.ChangeType));
        } else if (request.Excludes is not null)
        {
            total = total.Where(x => request.Excludes.Length == 0 ||  !request.Excludes.Contains(x.ChangeType));
        }

        int remains = total.Count();
        var page = await total.Take(size).ToArrayAsync(token);

        ResponseChangeToken responseToken = new ResponseChangeToken()
        {
            ActualSize = remains,
            RequestedSize = size,
        };

        List<ChangesWrapper> changes = new List<ChangesWrapper>();
        changes.AddRange(page.Select(Convert));

        ChangesResponse response = new ChangesResponse(responseToken, changes);
        return response;
    }

    /// <summary>
    /// A single change goes through the collection overload, so it gets the same hash, pruning and
    /// thumbnail check.
    /// </summary>
    public async ValueTask Push<T>(Changes<T> changes) => await Push<T>([changes]);

    /// <summary>
    /// Writes every change in the collection with one shared hash and a single SaveChanges call.
    /// </summary>
    public async ValueTask Push<T>(IReadOnlyCollection<Changes<T>> changes)
    {
        string hash; 
        // Inside a gRPC call the hash is the session id, so all pushes from one session share it;
        // outside one, each Push gets a fresh Guid. The "N" format gives 32 hex digits without
        // hyphens.
        if (_grpcContext.Available)
        {
            var session = _grpcContext.GetRequiredService<IGrpcSession>();
            hash = session.SessionId.ToString("N");
        }
        else
        {
            hash = Guid.NewGuid().ToString("N");
        }

        // Expires subscriptions that have not been read in 10 minutes. An expired id
        // re-registers at the current time on its next read, and changes made in between are
        // skipped for it.
        foreach (Guid subscriptionId in _lastRead.Where(x => DateTimeOffset.UtcNow - x.Value > TimeSpan.FromMinutes(10))
                     .Select(x => x.Key).ToArray())
        {
            // The expired ids were copied with ToArray above, so removing them here does not
            // disturb the enumeration.
            _requests.Remove(subscriptionId, out DateTimeOffset dt);
            _lastRead.Remove(subscriptionId, out dt);
            _logger.LogInformation("Removed out of date subscription {guid}", subscriptionId);
        }

        // ChangeType is the runtime class name of whichever side is present, the new side first,
        // and Convert relies on it matching one of its cases. If both sides are null, GetType is
        // called on null and throws. The Select is lazy, so CreatedAt is taken when AddRange
        // enumerates it, after the delete below.
        IEnumerable<DynamicChanges> rows = changes.Select(x => new DynamicChanges()
        {
            ChangeType = (x.NewOne ?? x.OldOne)!.GetType().Name,
            NewOne = Serialize<T>(x.NewOne),
            OldOne = Serialize<T>(x.OldOne),
            CreatedAt = DateTime.UtcNow,
            TransactionHash = hash
        });

        using var db = await _dbContextFactory.CreateDbContextAsync();
        // The hour-long timeout is set before the bulk delete below and covers it.
        db.Database.SetCommandTimeout(TimeSpan.FromSeconds(3600));
        // Retention: rows older than five days are deleted on every Push, directly in the
        // database, before the new rows are added.
        await db.DynamicChanges.Where(e => e.CreatedAt < DateTime.UtcNow.AddDays(-5)).ExecuteDeleteAsync();
        db.DynamicChanges.AddRange([..rows]);
        // The new rows become visible to GetUpdates only after this save.
        await db.SaveChangesAsync();

        // Only a stored Photo change starts the thumbnail job.
        if (rows.Any(x => x.ChangeType == nameof(Photo)))
        {
            var jobKey = ThumbnailWorker.Key;
            var triggerKey = new TriggerKey("ThumbnailWorker-trigger");
            var jobScheduler = await _schedulerFactory.GetScheduler();
            // With a fixed trigger key there is at most one pending run. Photo pushes within the
            // 15 seconds before it fires share that run instead of adding more triggers.
            if (!(await jobScheduler.CheckExists(triggerKey)))
            { 
                JobDataMap dataMap = new JobDataMap();
                dataMap.Add("triggeredBy", "Manual");
                dataMap.Add("triggeredAt", DateTime.UtcNow+TimeSpan.FromSeconds(20));
                
                // A one-shot trigger 15 seconds from now for the existing ThumbnailWorker job,
                // with no repeat schedule.
                ITrigger trigger = TriggerBuilder.Create()
                    .WithIdentity(triggerKey)
                    .ForJob(jobKey)
                    .StartAt(DateBuilder.FutureDate(15, IntervalUnit.Second))
                    .WithPriority(1)
                    .Build();
                await jobScheduler.ScheduleJob(trigger);
            }
        }
    }

    /// <summary>
    /// A null value stays null, so the column is empty and Deserialize yields default for that
    /// side. Any other value is passed as object, so System.Text.Json serializes it by its runtime
    /// type and keeps the members of derived classes.
    /// </summary>
    internal static string? Serialize<T>(object? o) => o is null ? null : JsonSerializer.Serialize(o);
}
