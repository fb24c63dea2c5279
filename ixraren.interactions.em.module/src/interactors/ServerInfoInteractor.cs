/*
 * Exposes server information by wrapping the synchronous ServerInfoService.GetInfo result in an
 * already-completed task, so callers can await it.
 */
using ixraren.lib.environmental.module;

namespace ixraren.interactions.em.module.interactors;

public class ServerInfoInteractor
{
    private readonly ServerInfoService _serverInfoService;

    public ServerInfoInteractor(ServerInfoService serverInfoService)
    {
        _serverInfoService = serverInfoService;
    }

    public Task<ServerInfoData> GetServerInfo()
    {
        return Task.FromResult(_serverInfoService.GetInfo());
    }
}
