/*
 * Connects vehicle API messages to one vehicle repository. Each method maps its input to
 * repository models with AutoMapper, makes one repository call and maps the result back. Get,
 * update, delete and create turn the repository's result code into an HTTP-style status: 200 for
 * success, 404 for not found, 409 for conflict and 500 for anything else. Every failure carries no
 * model. Listing always returns 200 and copies the repository's paging data into a page token.
 */
using AutoMapper;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.interactions.am.module.models;
using Microsoft.Extensions.Logging;


namespace ixraren.interactions.am.module.interactors;

public class VehiclesInteractor
{

    private readonly IMapper _mapper;
    private readonly ILogger _logger;
    /// <summary>
    /// VehicleOutput serves both as the stored record and as the key-only input for lookups and
    /// deletes.
    /// </summary>
    private readonly IRepository<VehicleOutput, VehicleFilterOptions> _repository;

    public VehiclesInteractor( IMapper mapper, ILogger<VehiclesInteractor> logger, IRepository<VehicleOutput,VehicleFilterOptions> repository)
    {
        _logger = logger;
        _repository = repository;
        _mapper = mapper;
    }
    
    internal async ValueTask<Option<Ixraren.Am.VehicleDescriptor?>> GetVehicle(Guid id, CancellationToken token)
    {
        // Only Id is set, so the lookup carries nothing but the key.
        var filter = new VehicleOutput { Id = id };

        var dResult = await _repository.Get(filter, token);

        // Mapping happens only on success; every other code returns a null model and an empty
        // message.
        return dResult.Success switch
        {
            ResultCode.Success =>   new Option<Ixraren.Am.VehicleDescriptor?>(true, 200, _mapper.Map<Ixraren.Am.VehicleDescriptor>(dResult.Value),""),
            ResultCode.NotFound =>  new Option<Ixraren.Am.VehicleDescriptor?>(false, 404, default, ""),
            ResultCode.Conflict =>  new Option<Ixraren.Am.VehicleDescriptor?>(false, 409, default, ""),
            _ =>                    new Option<Ixraren.Am.VehicleDescriptor?>(false, 500, default, "")
        };
    }

    internal async ValueTask<Option<Ixraren.Am.ListVehiclesResponse>> ListVehicles(Ixraren.Am.ListVehiclesRequest filter, CancellationToken token)

    {
        // The request's filter fields are mapped into VehicleFilterOptions by AutoMapper.
        var selector = _mapper.Map<VehicleFilterOptions>(filter);
        var dResult = await _repository.List(selector, token);
        var response = new Ixraren.Am.ListVehiclesResponse();
        response.Vehicles.AddRange(_mapper.Map<Ixraren.Am.VehicleDescriptor[]>(dResult.Value));
        // The repository's Count is carried as Size, next to the offset and page size it returned.
        response.Token = new Ixraren.Am.PageToken
        {
            PageOffset = dResult.ResponseToken.PageOffset,
            PageSize   = dResult.ResponseToken.PageSize,
            Size       = dResult.ResponseToken.Count
        };

        return new()
        {
            Success    = true,
            ResultCode = 200,
            Model      = response
        };
    }

    internal async ValueTask<Option<Ixraren.Am.VehicleDescriptor[]?>> UpdateVehicles(Ixraren.Am.UpdateVehiclesRequest request, CancellationToken token)
    {
        // Only each packet's Vehicle is mapped and sent to the repository in one call.
        var vehicles = _mapper.Map<VehicleOutput[]>(request.VehiclePackets.Select(x => x.Vehicle));
            
        var dResult = await _repository.Update(token, vehicles);



        return dResult.Success switch
        {
            ResultCode.Success =>   new Option<Ixraren.Am.VehicleDescriptor[]?>(true, 200, _mapper.Map<Ixraren.Am.VehicleDescriptor[]>(dResult.Value)),
            ResultCode.NotFound =>  new Option<Ixraren.Am.VehicleDescriptor[]?>(false, 404, default),
            ResultCode.Conflict =>  new Option<Ixraren.Am.VehicleDescriptor[]?>(false, 409, default),
            _ =>                    new Option<Ixraren.Am.VehicleDescriptor[]?>(false, 500, default)
        };
    }
    
    internal async ValueTask<Option<Ixraren.Am.VehicleDescriptor[]?>> DeleteVehicles(Guid[] ids, CancellationToken token)
    {
        // Deletion needs only keys, so each id becomes a VehicleOutput that holds just that Id;
        // for example, three ids give a three-element array in one call.
        var vehicles = ids.Select(x => new VehicleOutput() { Id = x}).ToArray();
            
        var dResult = await _repository.Delete(token, vehicles);

        // On success, the records the repository returns are mapped back as the response array.
        return dResult.Success switch
        {
            ResultCode.Success =>   new Option<Ixraren.Am.VehicleDescriptor[]?>(true, 200, _mapper.Map<Ixraren.Am.VehicleDescriptor[]>(dResult.Value)),
            ResultCode.NotFound =>  new Option<Ixraren.Am.VehicleDescriptor[]?>(false, 404, default),
            ResultCode.Conflict =>  new Option<Ixraren.Am.VehicleDescriptor[]?>(false, 409, default),
            _ =>                    new Option<Ixraren.Am.VehicleDescriptor[]?>(false, 500, default)
        };
    }

    internal async ValueTask<Option<Ixraren.Am.VehicleDescriptor?>> CreateVehicle(Ixraren.Am.VehicleDescriptor vehicle, CancellationToken token)
    {
        var unit = _mapper.Map<VehicleOutput>(vehicle);
        // The single vehicle is wrapped in a one-element array, and on success only the first
        // returned record is mapped back.
        var dResult = await _repository.Create(token, [unit]);

        return dResult.Success switch
        {
            ResultCode.Success  => new Option<Ixraren.Am.VehicleDescriptor?>(true, 200, _mapper.Map<Ixraren.Am.VehicleDescriptor>(dResult.Value[0])),
            ResultCode.NotFound => new Option<Ixraren.Am.VehicleDescriptor?>(false, 404, default),
            ResultCode.Conflict => new Option<Ixraren.Am.VehicleDescriptor?>(false, 409, default),
            _                   => new Option<Ixraren.Am.VehicleDescriptor?>(false, 500, default)
        };
    }
}
