/*
 * Exposes server information as an awaitable result by calling the injected service's synchronous
 * GetInfo on each request.
 */
using ixraren.lib.environmental.module;
using System.Threading.Tasks;

namespace ixraren.interactions.am.module.interactors
{
    public class ServerInfoInteractor
    {
        private readonly ServerInfoService _serverInfoService;

        public ServerInfoInteractor(ServerInfoService serverInfoService)
        {
            _serverInfoService = serverInfoService;
        }

        public Task<ServerInfoData> GetServerInfo()
        {
            var info = _serverInfoService.GetInfo();
            // GetInfo has already run by this point, so the returned task is already complete and
            // any exception from GetInfo is thrown directly to the caller.
            return Task.FromResult(info);
        }
    }
}
