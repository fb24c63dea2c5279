/*
 * Declares an async lookup of the EPluginAccess a role holds for a node and access point.
 */
using System.Threading;
using System.Threading.Tasks;
using Norvivio.Bl.Security;

namespace ixraren.lib.bl.module.services;

public interface IBlSecurityService {
	public ValueTask<EPluginAccess> GetPermissions(string roleId, string nodeName, string accessPoint,
CancellationToken token);
}
