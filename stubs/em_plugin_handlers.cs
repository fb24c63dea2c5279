// Stand-in for the host platform's plug-in SDK handlers that the EM start maps
// (LicenseService, PluginService, DiscoveryService). No contract, member or setting of them exists
// in this program: each binds no method, so the start can map it and it offers no job.
using Grpc.Core;

namespace ixraren.interactions.em.plugin.module.handlers;

[BindServiceMethod(typeof(LicenseService), nameof(BindService))]
public class LicenseService
{
    public static void BindService(ServiceBinderBase binder, LicenseService service) { }
}

[BindServiceMethod(typeof(PluginService), nameof(BindService))]
public class PluginService
{
    public static void BindService(ServiceBinderBase binder, PluginService service) { }
}

[BindServiceMethod(typeof(DiscoveryService), nameof(BindService))]
public class DiscoveryService
{
    public static void BindService(ServiceBinderBase binder, DiscoveryService service) { }
}
