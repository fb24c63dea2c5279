using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Ixraren.Am.Dynamic;
using Xunit;

namespace Tests.Am;

/// <summary>Dynamic change feed: after a subscription uuid and within a date range, include/exclude by model.</summary>
public class FeedTests(AmHost am) : IClassFixture<AmHost>
{
    [Fact]
    public async Task ListUpdates_AfterUuid_InDateRange_IncludeExclude()
    {
        var feed = new DataUpdates.DataUpdatesClient(am.Host.Channel);
        var subscription = Guid.NewGuid().ToString();
        var first = await feed.ListUpdatesAsync(new() { Uuid = subscription });
        Assert.Empty(first.Updates);
        var from = DateTime.UtcNow.AddSeconds(-1);

        var d1 = await AmSeed.Department(am.Host.Channel, "D1");
        await AmSeed.Department(am.Host.Channel, "D2");
        await AmSeed.Region(am.Host.Channel, "R1");

        var after = await feed.ListUpdatesAsync(new() { Uuid = subscription, Token = new() { PageSize = 10 } });
        Assert.Equal(new[] { "D1", "D2" }, after.Updates.Where(u => u.Department != null).Select(u => u.Department.NewOne.Name));
        Assert.Contains(after.Updates, u => u.Region?.NewOne.Name == "R1");
        // The cursor moved: nothing new after the last delivered change.
        Assert.Empty((await feed.ListUpdatesAsync(new() { Uuid = subscription })).Updates);

        var range = new ListUpdatesRequest.Types.DateRange { StartedAt = from.ToTimestamp(), EndedAt = DateTime.UtcNow.AddSeconds(1).ToTimestamp() };
        var included = await feed.ListUpdatesAsync(new() { DateRange = range, Include = new() { Models = { "Region" } } });
        Assert.Equal("R1", Assert.Single(included.Updates).Region.NewOne.Name);
        var excluded = await feed.ListUpdatesAsync(new() { DateRange = range, Exclude = new() { Models = { "Region" } } });
        Assert.Equal(2, excluded.Updates.Count);
        Assert.All(excluded.Updates, u => Assert.NotNull(u.Department));

        // An update carries the stored row before it as old_one.
        await new Ixraren.Am.DepartmentManagement.DepartmentManagementClient(am.Host.Channel).UpdateDepartmentsAsync(new() { DepartmentPackets = { new Ixraren.Am.UpdateDepartmentsRequest.Types.DepartmentUpdatePacket { Department = new() { Id = d1, Name = "D1b" } } } });
        var renamed = Assert.Single((await feed.ListUpdatesAsync(new() { Uuid = subscription })).Updates).Department;
        Assert.Equal(("D1", "D1b"), (renamed.OldOne.Name, renamed.NewOne.Name));

        // Changes stored at one time all arrive, even when a page ends among them.
        await am.Sql("INSERT INTO dynamic_changes (id, change_type, tr_hash, created_at) SELECT gen_random_uuid(), 'Department', 't', now() + interval '1 second' FROM generate_series(1, 3)");
        var pages = new[] { await feed.ListUpdatesAsync(new() { Uuid = subscription, Token = new() { PageSize = 2 } }), await feed.ListUpdatesAsync(new() { Uuid = subscription, Token = new() { PageSize = 2 } }) };
        Assert.Equal(3, pages.Sum(p => p.Updates.Count));

        // Harmless mistake: a malformed uuid is refused (Guid.Parse throws in the handler).
        var e = await Assert.ThrowsAsync<RpcException>(async () => await feed.ListUpdatesAsync(new() { Uuid = "not-a-uuid" }));
        Assert.Equal(StatusCode.Unknown, e.StatusCode);
    }
}
