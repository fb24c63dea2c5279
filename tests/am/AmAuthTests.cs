/*
 * Starts its own AmHost with an AuthToken setting built from a fresh key instead of using a shared
 * fixture, so every call must carry headers made by AuthToken.Headers with that key, a role and
 * optionally a login. The test checks that Writer may create and Reader may only read, and that a
 * call without the header is refused. It also checks that server info needs no header and that
 * concurrent callers are each recorded under their own login.
 */
using Grpc.Core;
using Ixraren.Am;
using Xunit;

namespace Tests.Am;

/// <summary>AM without IXRAREN_ENV: callers are authorized from the AES-GCM-encrypted JWT in the header named by encrypted-data.</summary>
public class AmAuthTests
{
    [Fact]
    public async Task ReaderReads_WriterWrites_NoHeaderRefused_ConcurrentCallersKeepTheirLogin()
    {
        // The same key configures the host and builds every header below.
        var key = AuthToken.NewKey();
        var am = new AmHost();
        await am.Start(new(), [AuthToken.Setting(key)]);
        try
        {
            var departments = new DepartmentManagement.DepartmentManagementClient(am.Host.Channel);
            var create = new CreateDepartmentsRequest { Department = new() { Name = "Auth" } };

            var created = await departments.CreateDepartmentsAsync(create, AuthToken.Headers(key, "Writer"));
            var read = await departments.GetDepartmentsAsync(new() { Id = created.Department.Id }, AuthToken.Headers(key, "Reader"));
            Assert.Equal("Auth", read.Department.Name);

            var e = await Assert.ThrowsAsync<RpcException>(async () => await departments.CreateDepartmentsAsync(create, AuthToken.Headers(key, "Reader")));
            Assert.Equal(StatusCode.PermissionDenied, e.StatusCode);
            // A call with no metadata at all gets PermissionDenied, the same code as the wrong
            // role.
            e = await Assert.ThrowsAsync<RpcException>(async () => await departments.GetDepartmentsAsync(new() { Id = created.Department.Id }));
            Assert.Equal(StatusCode.PermissionDenied, e.StatusCode);
            // Server info is anonymous.
            Assert.NotEmpty((await new ServerInfoManagement.ServerInfoManagementClient(am.Host.Channel).GetServerInfoAsync(new())).NodeName);

            // Concurrent calls of two logins: each department is created by its own caller.
            var logins = Enumerable.Range(0, 40).Select(i => $"user{i % 2 + 1}").ToArray();
            // Task.WhenAll returns results in input order, so creators[i] lines up with logins[i]
            // however the calls interleave.
            var creators = await Task.WhenAll(logins.Select(async (login, i) => (await departments.CreateDepartmentsAsync(
                new() { Department = new() { Name = $"D{i}" } }, AuthToken.Headers(key, "Writer", login))).Department.WhoCreated));
            Assert.Equal(logins, creators);
        }
        finally { await am.DisposeAsync(); }
    }
}
