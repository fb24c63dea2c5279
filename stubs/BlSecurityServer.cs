// Stand-in for the host platform's BL security server (Norvivio.Bl.Security.SecurityService): answers
// ListObjectsPermissionsInfo from the permissions it is given, a page at a time with next_page_token.
using Grpc.Core;

namespace Norvivio.Bl.Security;

public class BlSecurityServer(IReadOnlyList<ObjectPermissionsInfo> permissions, int pageSize) : SecurityService.SecurityServiceBase
{
    public override Task<ListObjectsPermissionsInfoResponse> ListObjectsPermissionsInfo(
        ListObjectsPermissionsInfoRequest request, ServerCallContext context)
    {
        var start = string.IsNullOrEmpty(request.PageToken) ? 0 : int.Parse(request.PageToken);
        var response = new ListObjectsPermissionsInfoResponse();
        response.Items.AddRange(permissions.Skip(start).Take(pageSize));
        if (start + pageSize < permissions.Count)
        {
            response.NextPageToken = (start + pageSize).ToString();
        }
        return Task.FromResult(response);
    }
}
