/*
 * Each method turns an Ixraren.Am request into store types with AutoMapper, makes one call to the
 * repository of TimezoneIntervalOutput records, and maps the outcome back into an Option. The
 * status numbers come from the store's result code: Ok gives 200 with the mapped value, NotFound
 * gives 404, Conflict gives 409, and any other code gives 500; every failure carries a null model
 * and empty strings. Listing works differently: it hands failures to MakeResponse and, on success,
 * adds paging details to its response.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using ixraren.interactions.am.module.models;
using ixraren.interactions.am.module.extensions;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;

namespace ixraren.interactions.am.module.interactors
{
  public class IntervalInteractor
{
	     private readonly ILogger   _logger;
    private readonly IMapper   _mapper;
    /// <summary>
    /// The first type argument is the stored record, and the second is the filter type that List
    /// takes.
    /// </summary>
    private readonly IRepository< TimezoneIntervalOutput, TimezoneIntervalFilterOptions > _repository;

    public IntervalInteractor( IMapper         mapper,
      ILogger< IntervalInteractor > logger,
      IRepository< TimezoneIntervalOutput, TimezoneIntervalFilterOptions > repository
    )
    {
      _logger   = logger;
      _repository = repository;
      _mapper   = mapper;
    }


    /// <summary>
    /// The lookup key is a record with only Id set, so the repository must match on Id alone.
    /// </summary>
    internal async ValueTask< Option< Ixraren.Am.IntervalDescriptor > > GetTimezoneInterval( Guid id, CancellationToken token )
  {
    var result = await _repository.Get( new TimezoneIntervalOutput{ Id = id }, token );
    return result.Success switch
    {
      ResultCode.Ok => new Option< Ixraren.Am.IntervalDescriptor >( true, 200, _mapper.Map< Ixraren.Am.IntervalDescriptor >( result.Value ), "", "" ),
      ResultCode.NotFound => new Option< Ixraren.Am.IntervalDescriptor >( false, 404, null, "", "" ),
      ResultCode.Conflict => new Option< Ixraren.Am.IntervalDescriptor >( false, 409, null, "", "" ),
      _ => new Option< Ixraren.Am.IntervalDescriptor >( false, 500, null, "", "" )
    };
  }

    internal async ValueTask<Option< Ixraren.Am.ListTimezoneIntervalsResponse>> ListTimezoneIntervals(Ixraren.Am.ListTimezoneIntervalsRequest filter, CancellationToken token)
    {
		// Request filters are mapped to store filter options before the repository is queried.
		var options = _mapper.Map<TimezoneIntervalFilterOptions>(filter);

		var request = await _repository.List(options, token);
		if (request.Success != ResultCode.Ok)
			return request.MakeResponse(default(Ixraren.Am.ListTimezoneIntervalsResponse));

		var result = new Ixraren.Am.ListTimezoneIntervalsResponse();
		// The store records are mapped to an array in one call and then appended to the response's
		// Intervals collection.
		result.Intervals.AddRange(_mapper.Map< Ixraren.Am.IntervalDescriptor[] >(request.Value));

		// Offset and page size are copied unchanged from the store's response token, and its Count
		// is reported as Size.
		result.Token = new Ixraren.Am.PageToken
		{
			PageOffset = request.ResponseToken.PageOffset,
			PageSize = request.ResponseToken.PageSize,
			Size = request.ResponseToken.Count
		};

		// Only a successful store result reaches this point, and it is reported as 200; failures
		// have already become 404, 409 or 500 above.
		return new Option<Ixraren.Am.ListTimezoneIntervalsResponse> { Success = true, ResultCode = 200, Model = result };
    }

  /// <summary>
  /// All intervals in the request go to the repository as one batch, so the caller gets a single
  /// status for the whole set rather than one per interval.
  /// </summary>
  internal async ValueTask< Option< Ixraren.Am.IntervalDescriptor[] > > UpdateTimezoneIntervals( Ixraren.Am.UpdateTimezoneIntervalsRequest request, CancellationToken token )
  {
    var data = _mapper.Map< TimezoneIntervalOutput[] >( request.Intervals );
    var result = await _repository.Update( token, data);
    return result.Success switch
    {
      ResultCode.Ok  => new Option< Ixraren.Am.IntervalDescriptor[] >( true, 200, _mapper.Map< Ixraren.Am.IntervalDescriptor[] >( result.Value ), "", "" ),
      ResultCode.NotFound => new Option< Ixraren.Am.IntervalDescriptor[] >( false, 404, null, "", "" ),
      ResultCode.Conflict => new Option< Ixraren.Am.IntervalDescriptor[] >( false, 409, null, "", "" ),
      _ => new Option< Ixraren.Am.IntervalDescriptor[] >( false, 500, null, "", "" )
    };
  }

  /// <summary>
  /// Each id becomes a record with only Id set; ids must not be null, since Select on null throws
  /// ArgumentNullException.
  /// </summary>
  internal async ValueTask< Option< Ixraren.Am.IntervalDescriptor[] > > DeleteTimezoneIntervals(Guid[] ids, CancellationToken token)
  {
    var data = ids.Select( x => new TimezoneIntervalOutput{ Id = x } ).ToArray();
    var result = await _repository.Delete( token, data );
    return result.Success switch
    {
      ResultCode.Ok => new Option< Ixraren.Am.IntervalDescriptor[] >( true, 200, _mapper.Map< Ixraren.Am.IntervalDescriptor[] >( result.Value ), "", "" ),
      ResultCode.NotFound => new Option< Ixraren.Am.IntervalDescriptor[] >( false, 404, null, "", "" ),
      ResultCode.Conflict => new Option< Ixraren.Am.IntervalDescriptor[] >( false, 409, null, "", "" ),
      _ => new Option< Ixraren.Am.IntervalDescriptor[] >( false, 500, null, "", "" )
    };

  }

  /// <summary>
  /// The single interval is sent as a one-element batch, and on Ok only result.Value[0] is read, so
  /// a successful create must return at least one record.
  /// </summary>
  internal async ValueTask< Option< Ixraren.Am.IntervalDescriptor > > CreateTimezoneInterval(Ixraren.Am.IntervalDescriptor interval, CancellationToken token)
  {
    var data = _mapper.Map< TimezoneIntervalOutput >( interval );
    var result = await _repository.Create( token, new[]{ data } );
    return result.Success switch
    {
      ResultCode.Ok  => new Option< Ixraren.Am.IntervalDescriptor >( true, 200, _mapper.Map< Ixraren.Am.IntervalDescriptor >( result.Value[0] ), "", "" ),
      ResultCode.NotFound => new Option< Ixraren.Am.IntervalDescriptor >( false, 404, null, "", "" ),
      ResultCode.Conflict => new Option< Ixraren.Am.IntervalDescriptor >( false, 409, null, "", "" ),
      _ => new Option< Ixraren.Am.IntervalDescriptor >( false, 500, null, "", "" )
    };
  }

}
}
