/*
 * Turns access point requests into repository calls, and turns repository results into Option
 * results that carry an HTTP-style status code. Each operation maps its input to AccessPointOutput
 * entities with AutoMapper, awaits the matching repository method, then maps the returned entities
 * back to AccessPointDescriptor. The get, update, delete and create paths switch on the repository
 * ResultCode: Success gives 200 with a model, NotFound gives 404, Conflict gives 409, and any
 * other code gives 500 with no model. The list path does not inspect the result code.
 */
using Ixraren.Am;
using AutoMapper;
using Grpc.Core;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ixraren.interactions.am.module.models;


namespace ixraren.interactions.am.module.interactors
{
    public class AccessPointsInteractor
    {
        private readonly IMapper _mapper;
        private readonly ILogger _logger;
        /// <summary>
        /// Every method goes through this repository; AccessPointOutput is both the entity it
        /// stores and the key type used for lookups and deletes.
        /// </summary>
        private readonly IRepository<AccessPointOutput, AccessPointFilterOptions> _repository;
        public AccessPointsInteractor(IMapper mapper, ILogger<AccessPointsInteractor> logger, IRepository<AccessPointOutput, AccessPointFilterOptions> repository)
        {
            this._logger = logger;
            this._repository = repository;
            this._mapper = mapper;
        }

        /// <summary>
        /// The lookup passes a probe entity whose only set field is the id, so the repository must
        /// match on Id alone.
        /// </summary>
        internal async ValueTask<Option<AccessPointDescriptor>> GetAccessPoint(Guid id, CancellationToken token)
        {
            var result = await _repository.Get(new AccessPointOutput { Id = id }, token);
            return result.Success switch
            {
                ResultCode.Success => new Option<AccessPointDescriptor>(true, 200, _mapper.Map<AccessPointDescriptor>(result.Value)),
                ResultCode.NotFound => new Option<AccessPointDescriptor>(false, 404),
                ResultCode.Conflict => new Option<AccessPointDescriptor>(false, 409),
                _ => new Option<AccessPointDescriptor>(false, 500)
            };
        }
        /// <summary>
        /// The result code is never checked, so the response is always built with success and 200,
        /// even when the repository reports a failure.
        /// </summary>
        internal async ValueTask<Option<ListAccessPointsResponse>> ListAccessPoints(ListAccessPointsRequest filter, CancellationToken token)
        {

            var fOptions = _mapper.Map<AccessPointFilterOptions>(filter);
            var result = await _repository.List(fOptions, token);

            var newResponse = new ListAccessPointsResponse();
            newResponse.AccessPoints.AddRange(_mapper.Map<AccessPointDescriptor[]>(result.Value));
            // Paging values are copied from the repository's response token, and its Count becomes
            // Size; for example, offset 20, page size 10 and count 57 yield a token with Size 57.
            newResponse.Token = new Ixraren.Am.PageToken()
            {
                PageOffset = result.ResponseToken.PageOffset,
                PageSize = result.ResponseToken.PageSize,
                Size = result.ResponseToken.Count
            };

            return new Option<ListAccessPointsResponse>() { Success = true, ResultCode = 200, Model = newResponse };
        }
        internal async ValueTask<Option<AccessPointDescriptor[]>> UpdateAccessPoints(UpdateAccessPointsRequest request, CancellationToken token)
        {
            // Each packet is unwrapped to its AccessPoint before mapping, so any other packet data
            // does not reach the repository; all entities go in one call in request order.
            var entities = _mapper.Map<AccessPointOutput[]>(request.AccessPointPackets.Select(x => x.AccessPoint));
            var result = await _repository.Update(token, entities);
            return result.Success switch
            {
                ResultCode.Success => new Option<AccessPointDescriptor[]>(true, 200, _mapper.Map<AccessPointDescriptor[]>(result.Value)),
                ResultCode.NotFound => new Option<AccessPointDescriptor[]>(false, 404),
                ResultCode.Conflict => new Option<AccessPointDescriptor[]>(false, 409),
                _ => new Option<AccessPointDescriptor[]>(false, 500)
            };
        }
        internal async ValueTask<Option<AccessPointDescriptor[]>> DeleteAccessPoints(Guid[] ids, CancellationToken token)
        {
            // Delete needs only identities, so each id becomes an otherwise empty entity; for
            // example, three ids give three entities.
            var entities = ids.Select(x => new AccessPointOutput { Id = x }).ToArray();
            var result = await _repository.Delete(token, entities);
            return result.Success switch
            {
                ResultCode.Success => new Option<AccessPointDescriptor[]>(true, 200, _mapper.Map<AccessPointDescriptor[]>(result.Value)),
                ResultCode.NotFound => new Option<AccessPointDescriptor[]>(false, 404),
                ResultCode.Conflict => new Option<AccessPointDescriptor[]>(false, 409),
                _ => new Option<AccessPointDescriptor[]>(false, 500)
            };
        }
        internal async ValueTask<Option<AccessPointDescriptor>> CreateAccessPoint(AccessPointDescriptor accessPoint, CancellationToken token)
        {
            var entity = _mapper.Map<AccessPointOutput>(accessPoint);
            // The single entity is wrapped in a one-element array for the batch Create call, and
            // on success only element 0 of the result is mapped back.
            var result = await _repository.Create(token, new AccessPointOutput[] { entity });
            return result.Success switch
            {
                ResultCode.Success => new Option<AccessPointDescriptor>(true, 200, _mapper.Map<AccessPointDescriptor>(result.Value[0])),
                ResultCode.NotFound => new Option<AccessPointDescriptor>(false, 404),
                ResultCode.Conflict => new Option<AccessPointDescriptor>(false, 409),
                _ => new Option<AccessPointDescriptor>(false, 500)
            };
        }
    }
}
