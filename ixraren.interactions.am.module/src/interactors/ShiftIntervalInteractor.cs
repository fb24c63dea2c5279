/*
 * Translates shift-interval requests between the Ixraren.Am message types and the repository's
 * TimezoneShiftworkIntervalOutput records, using AutoMapper in both directions. Each method maps
 * its input to repository form, awaits one repository call, then turns the repository's ResultCode
 * into an Option carrying a status number: OK gives 200 with the mapped value, NotFound 404,
 * Conflict 409, and any other code 500. The listing method differs: it never inspects the result
 * code and reports 200, copying paging data from the repository's response token. The only state
 * is the injected dependencies, set once in the constructor.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;

namespace ixraren.interactions.am.module.interactors;

public class ShiftIntervalInteractor
{

    #region Private Variables 

    private readonly ILogger _logger;
    private readonly IMapper _mapper;
    /// <summary>
    /// The same record type serves as the stored shape and as the lookup key; Get and Delete pass
    /// instances with only Id set.
    /// </summary>
    private readonly IRepository<TimezoneShiftworkIntervalOutput, TimezoneShiftworkIntervalFilterOptions> _repository;

    #endregion

    #region Constructors 

    public ShiftIntervalInteractor(IMapper mapper,ILogger<ShiftIntervalInteractor> logger,
     IRepository<TimezoneShiftworkIntervalOutput, TimezoneShiftworkIntervalFilterOptions> repository   ) {

        this._logger = logger;
        this._repository = repository;
        this._mapper = mapper; 
    }

    #endregion

    #region Internal Functions 
    internal async ValueTask<ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor>> 
        GetTimezoneShiftInterval(Guid id, CancellationToken token) 
    {

        // Only Id is filled in, so the lookup input carries nothing but the caller's id, with
        // every other field left at its default.
        var _result = await this._repository.Get(new TimezoneShiftworkIntervalOutput() {
            Id = id
        }, token);

        // The mapper runs only on OK; every failure branch returns a null model, and all branches
        // pass empty strings as the last two arguments.
        return _result.Success switch {

            ResultCode.OK => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor>(true, 200, this._mapper.Map<Ixraren.Am.ShiftIntervalDescriptor>(_result.Value), "", ""),
            ResultCode.NotFound => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor>(false, 404, null, "", ""),
            ResultCode.Conflict => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor>(false, 409, null, "", ""),
            _ => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor>(false, 500, null, "", ""),
        };
    }

    internal async ValueTask<ixraren.interactions.am.module.models.Option<Ixraren.Am.ListTimezoneShiftIntervalsResponse>> 
        ListTimezoneShiftIntervals(Ixraren.Am.ListTimezoneShiftIntervalsRequest filter,CancellationToken token) {

        // The request's filtering and paging fields reach the repository only through whatever
        // AutoMapper profile maps them into filter options.
        var _filter = this._mapper.Map<TimezoneShiftworkIntervalFilterOptions>(filter);
        var _listResult = await this._repository.List(_filter,token);
        
        var _response = new Ixraren.Am.ListTimezoneShiftIntervalsResponse();
        // AddRange appends to the fresh response's Intervals, so the mapped descriptors keep the
        // order the repository returned them in.
        _response.Intervals.AddRange(this._mapper.Map<Ixraren.Am.ShiftIntervalDescriptor[]>(_listResult.Value));
        // PageOffset and PageSize echo the repository token, while Size is filled from its Count,
        // not from the number of intervals in this page.
        _response.Token = new Ixraren.Am.PageToken() { 
            PageOffset = _listResult.ResponseToken.PageOffset,
            PageSize = _listResult.ResponseToken.PageSize,
            Size =  _listResult.ResponseToken.Count,
        };

        // No error strings are set here, and the repository's result code is not checked before
        // reporting success.
        return new ixraren.interactions.am.module.models.Option<Ixraren.Am.ListTimezoneShiftIntervalsResponse>() {
            Success = true,
            ResultCode = 200,
            Model = _response
        };

    }

    internal async ValueTask<ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor[]>>
        UpdateTimezoneShiftIntervals(Ixraren.Am.UpdateTimezoneShiftIntervalsRequest request,CancellationToken token) {

        // The whole batch is mapped and sent in one Update call, so the single switch below
        // reports one status for all intervals together.
        var _intervals = this._mapper.Map<TimezoneShiftworkIntervalOutput[]>(request.Intervals); 
        var _result =  await this._repository.Update(token,_intervals);

        return _result.Success switch {
            
            ResultCode.OK => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor[]>(true, 200, this._mapper.Map<Ixraren.Am.ShiftIntervalDescriptor[]>(_result.Value), "", ""),
            ResultCode.NotFound => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor[]>(false, 404, null, "", ""),
            ResultCode.Conflict => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor[]>(false, 409, null, "", ""),
            _ => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor[]>(false, 500, null, "", ""),
        };

    }

    internal async ValueTask<ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor[]>>
        DeleteTimezoneShiftIntervals(Guid[] ids, CancellationToken token) {

        // Each id becomes its own key-only record, order kept by Select; for example, two ids give
        // a two-element array.
        var _intervals = ids.Select(x => new TimezoneShiftworkIntervalOutput() { Id = x }).ToArray();
        var _result = await this._repository.Delete(token, _intervals);

        return _result.Success switch {

            ResultCode.OK => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor[]>(true, 200, this._mapper.Map<Ixraren.Am.ShiftIntervalDescriptor[]>(_result.Value), "", ""),
            ResultCode.NotFound => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor[]>(false, 404, null, "", ""),
            ResultCode.Conflict => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor[]>(false, 409, null, "", ""),
            _ => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor[]>(false, 500, null, "", ""),
        };
    }

    internal async ValueTask<ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor>>
        CreateTimezoneShiftInterval(Ixraren.Am.ShiftIntervalDescriptor interval, CancellationToken token) {


        var _interval = this._mapper.Map<TimezoneShiftworkIntervalOutput>(interval);
        // Create takes an array, so the single interval is wrapped in a one-element array, and on
        // OK only _result.Value[0] is mapped back.
        var _result = await this._repository.Create(token, new TimezoneShiftworkIntervalOutput[] { _interval });

        return _result.Success switch {
            ResultCode.OK => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor>(true, 200, this._mapper.Map<Ixraren.Am.ShiftIntervalDescriptor>(_result.Value[0]), "", ""),
            ResultCode.NotFound => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor>(false, 404, null, "", ""),
            ResultCode.Conflict => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor>(false, 409, null, "", ""),
            _ => new ixraren.interactions.am.module.models.Option<Ixraren.Am.ShiftIntervalDescriptor>(false, 500, null, "", ""),
        };
    }

    #endregion

}
