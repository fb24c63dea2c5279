/*
 * Serves timezone requests by translating between request descriptors and repository records
 * through AutoMapper, and turns each repository result code into an Option carrying an HTTP-style
 * status. The timezone repository is resolved once from the repositories collection at
 * construction. The same collection supplies the interval repositories and the transaction that
 * UpdateTimezones uses. That method deletes removed weekly and shift intervals, then creates added
 * ones, then updates the timezones themselves. A failed delete or create returns early, and
 * nothing is committed unless the final update succeeds.
 */
using Ixraren.Am;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.interactions.am.module.models;
using ixraren.interactions.am.module.extensions;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace ixraren.interactions.am.module.interactors;

public class TimezoneInteractor
{
    private readonly ILogger _logger;
    private readonly IMapper _mapper;
    private readonly IRepository<TimezoneOutput, TimezoneFilterOptions> _repository;
    /// <summary>
    /// Kept alongside the resolved timezone repository because UpdateTimezones also needs other
    /// repositories and the transaction calls from it.
    /// </summary>
    private readonly IRepositoriesCollection _repositoriesCollection;

    public TimezoneInteractor(IMapper mapper, ILogger<TimezoneInteractor> logger,
        IRepositoriesCollection repositoriesCollection)
    {
        _logger = logger;
        _repository =repositoriesCollection.GetRepository<TimezoneOutput, TimezoneFilterOptions>();
        _repositoriesCollection = repositoriesCollection;
        _mapper = mapper; 
    }

    internal async ValueTask<Option<TimezoneDescriptor>> GetTimezone(Guid id, CancellationToken token)
    {
        // The lookup key is a TimezoneOutput stub that holds only the Id.
        var result = await _repository.Get(new TimezoneOutput{Id = id},  token);
        
        // Success maps the record to a descriptor with 200. NotFound gives 404, Conflict gives
        // 409, and every other code gives 500, each with a null model. The methods below repeat
        // this same mapping.
        return result.Success switch
        {
            ResultCode.Success => new Option<TimezoneDescriptor>(true, 200,
                _mapper.Map<TimezoneDescriptor>(result.Value), "", ""),
            ResultCode.NotFound => new Option<TimezoneDescriptor>(false, 404, null, "", ""),
            ResultCode.Conflict => new Option<TimezoneDescriptor>(false, 409, null, "", ""),
            _ => new Option<TimezoneDescriptor>(false, 500, null, "", "")
        };
    }

    internal async ValueTask<Option<ListTimezonesResponse>> ListTimezones(ListTimezonesRequest filter,
        CancellationToken token)
    {
        var filterOptions = _mapper.Map<TimezoneFilterOptions>(filter);
        var listResult = await _repository.List(filterOptions, token);
        
        var response = new ListTimezonesResponse();
        response.Timezones.AddRange(_mapper.Map<TimezoneDescriptor[]>(listResult.Value));

        // Paging values are copied from the repository's response token, and its Count is reported
        // as Size.
        response.Token = new Ixraren.Am.PageToken
        {
            PageOffset = listResult.ResponseToken.PageOffset,
            PageSize = listResult.ResponseToken.PageSize,
            Size = listResult.ResponseToken.Count
        };

        return new Option<ListTimezonesResponse>
        {
            Success = true,
            ResultCode = 200,
            Model = response
        };
    }

    internal async ValueTask<Option<TimezoneDescriptor[]>> UpdateTimezones(UpdateTimezonesRequest request,
        CancellationToken token)
    {
        // The using declaration disposes the transaction on every exit, including the early
        // returns below. Work done before a failure is therefore never committed by this method.
        using var transaction =  await _repositoriesCollection.RunTransaction(token);

        var personRepo = _repositoriesCollection.GetRepository<PersonOutput, PersonFilterOptions>();
        var tzIntervalRepo = _repositoriesCollection.GetRepository<TimezoneIntervalOutput, TimezoneIntervalFilterOptions>();
        var shiftworkRepo = _repositoriesCollection.GetRepository<TimezoneShiftworkIntervalOutput, TimezoneShiftworkIntervalFilterOptions>();
        
        // This lazy query covers packets that carry a full Timezone. It is only enumerated by Any
        // and Map at the end, after both interval passes.
        var tzOutputs = request.TimezonePackets
            .Where(x => x.ModelCase == UpdateTimezonesRequest.Types.TimezoneUpdatePacket.ModelOneofCase.Timezone)
            .Select(x => x.Timezone);

        // The first pass deletes the Removed collections of all packets before any Added
        // collection is created. The id comes from the Guid case or else from the Timezone's Id,
        // so each packet must set one of the two. The id is not used in this pass.
        foreach (var (id, schedule) in request.TimezonePackets
                     .Select(x => (x.ModelCase == UpdateTimezonesRequest.Types.TimezoneUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.Timezone.Id,
                         x.Removed)) )
        {
            if (schedule != null)
            {
                // Each collection is handled as either weekly or shift according to its oneof
                // case. An empty interval list skips the repository call.
                if (schedule.ScheduleCase == UpdateTimezonesRequest.Types.TimezoneCollections.ScheduleOneofCase.WeeklySchedule && schedule.WeeklySchedule.Intervals.Count > 0)
                {
                    // Weekly removals need only the ids. Guid.Parse throws FormatException on a
                    // malformed id string.
                    var intervalsToDelete = schedule.WeeklySchedule.Intervals.Select(x => new TimezoneIntervalOutput
                    {
                        Id = Guid.Parse(x.Id)
                    }).ToArray();
                    
                    var deleted = await tzIntervalRepo.Delete(token, intervalsToDelete);
                    // A failed delete returns its code through MakeResponse with no model, and the
                    // transaction stays uncommitted.
                    if (deleted.Success != ResultCode.Success)
                        return deleted.MakeResponse(default(TimezoneDescriptor[]));
                }
                else if (schedule.ScheduleCase == UpdateTimezonesRequest.Types.TimezoneCollections.ScheduleOneofCase.ShiftSchedule && schedule.ShiftSchedule.Intervals.Count > 0)
                {
                    // Shift removals are mapped whole from the descriptors rather than built from
                    // ids.
                    var intervalsToDelete = _mapper.Map<TimezoneShiftworkIntervalOutput[]>(schedule.ShiftSchedule.Intervals);
                    
                    var deleted = await shiftworkRepo.Delete(token, intervalsToDelete);
                    if (deleted.Success != ResultCode.Success)
                        return deleted.MakeResponse(default(TimezoneDescriptor[]));
                }
            }
        }

        // The second pass creates the Added intervals and attaches them to the same per-packet id.
        foreach (var (id, schedule) in request.TimezonePackets
                     .Select(x => (x.ModelCase == UpdateTimezonesRequest.Types.TimezoneUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.Timezone.Id,
                         x.Added)) )
        {
            if (schedule != null)
            {
                if (schedule.ScheduleCase == UpdateTimezonesRequest.Types.TimezoneCollections.ScheduleOneofCase.WeeklySchedule && schedule.WeeklySchedule.Intervals.Count > 0)
                {
                    // The packet's timezone id is written into each descriptor of the request
                    // before mapping. Every created interval therefore belongs to that timezone,
                    // whatever TimezoneId the caller sent.
                    foreach (var intervalDescriptor in schedule.WeeklySchedule.Intervals)
                    {
                        intervalDescriptor.TimezoneId = id;
                    }
                    
                    var intervalsToAdd = _mapper.Map<TimezoneIntervalOutput[]>(schedule.WeeklySchedule.Intervals);
                    
                    var created = await tzIntervalRepo.Create(token, intervalsToAdd);
                    if (created.Success != ResultCode.Success)
                        return created.MakeResponse(default(TimezoneDescriptor[]));
                }
                else if (schedule.ScheduleCase == UpdateTimezonesRequest.Types.TimezoneCollections.ScheduleOneofCase.ShiftSchedule && schedule.ShiftSchedule.Intervals.Count > 0)
                {
                    foreach (var intervalDescriptor in schedule.ShiftSchedule.Intervals)
                    {
                        // Shift intervals are stamped with the packet id in the same way.
                        intervalDescriptor.TimezoneId = id;
                    }
                    
                    var intervalsToAdd = _mapper.Map<TimezoneShiftworkIntervalOutput[]>(schedule.ShiftSchedule.Intervals);

                    var created = await shiftworkRepo.Create(token, intervalsToAdd);
                    if (created.Success != ResultCode.Success)
                        return created.MakeResponse(default(TimezoneDescriptor[]));
                }
            }
        }
        
        // This is left at default when no packet carries a Timezone, so the commit and the
        // returned status then depend on the default Result.
        Result<TimezoneOutput[]> result = default;
        if (tzOutputs.Any())
        {
            // Only full Timezone packets are updated here; Guid-only packets change intervals
            // alone.
            var timezonesToUpdate = _mapper.Map<TimezoneOutput[]>(tzOutputs);
            result = await _repository.Update(token, timezonesToUpdate);
        }

        // The interval edits are committed only with a successful update; otherwise disposing the
        // transaction drops them.
        if (result.Success == ResultCode.Success) await _repositoriesCollection.CommitTransaction(token);
        
        // On success, the model holds the updated timezone records that the repository returned,
        // mapped to descriptors.
        return result.Success switch
        {
            ResultCode.Success => new Option<TimezoneDescriptor[]>(true, 200,
                _mapper.Map<TimezoneDescriptor[]>(result.Value), "", ""),
            ResultCode.NotFound => new Option<TimezoneDescriptor[]>(false, 404, null, "", ""),
            ResultCode.Conflict => new Option<TimezoneDescriptor[]>(false, 409, null, "", ""),
            _ => new Option<TimezoneDescriptor[]>(false, 500, null, "", "")
        };
    }

    internal async ValueTask<Option<TimezoneDescriptor[]>> DeleteTimezones(Guid[] ids, CancellationToken token)
    {
        // Each id becomes a stub record that holds only the Id. An empty array passes an empty set
        // to the repository.
        var timezonesToDelete = ids.Select(x => new TimezoneOutput
        {
            Id = x
        }).ToArray();  
        
        var result = await _repository.Delete(token, timezonesToDelete);
        
        // On success, the model is whatever records the repository returned for the delete, mapped
        // to descriptors.
        return result.Success switch
        {
            ResultCode.Success => new Option<TimezoneDescriptor[]>(true, 200,
                _mapper.Map<TimezoneDescriptor[]>(result.Value), "", ""),
            ResultCode.NotFound => new Option<TimezoneDescriptor[]>(false, 404, null, "", ""),
            ResultCode.Conflict => new Option<TimezoneDescriptor[]>(false, 409, null, "", ""),
            _ => new Option<TimezoneDescriptor[]>(false, 500, null, "", "")
        };
    }

    internal async ValueTask<Option<TimezoneDescriptor>> CreateTimezone(TimezoneDescriptor timezone,
        CancellationToken token)
    {
        var timezoneToCreate = _mapper.Map<TimezoneOutput>(timezone);
        
        // Create takes a batch, so the single record goes in a one-element collection. The first
        // returned record is then mapped back as the created descriptor.
        var result = await _repository.Create(token, [timezoneToCreate]);
        return result.Success switch
        {
            ResultCode.Success => new Option<TimezoneDescriptor>(true, 200,
                _mapper.Map<TimezoneDescriptor>(result.Value[0]), "", ""),
            ResultCode.NotFound => new Option<TimezoneDescriptor>(false, 404, null, "", ""),
            ResultCode.Conflict => new Option<TimezoneDescriptor>(false, 409, null, "", ""),
            _ => new Option<TimezoneDescriptor>(false, 500, null, "", "")
        };
    }
}
