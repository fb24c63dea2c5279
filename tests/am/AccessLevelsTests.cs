/*
 * Exercises the access level and access point gRPC services of one AmHost that both tests of the
 * class share, so each test creates its own levels and narrows its list checks to the ids it made.
 * Timezone inserts a row directly through am.Insert and returns a Guid, which the tests pass as a
 * string TimezoneId on every access point. Levels are created, renamed with added points in one
 * update packet, read, listed, sorted, trimmed and deleted. Access points are created against a
 * level, then read, listed, renamed and deleted. Each test ends by checking the status codes for a
 * missing id and for an incomplete create.
 */
using Grpc.Core;
using Ixraren.Am;
using Xunit;
namespace Tests.Am;

/// <summary>Access levels (with their access points) and access points.</summary>
public class AccessLevelsTests(AmHost am) : IClassFixture<AmHost>
{
    /// <summary>
    /// Each call inserts a new 'Always' timezone row, and the Guid it returns is the id that access
    /// points refer to.
    /// </summary>
    private Task<Guid> Timezone() => am.Insert("INSERT INTO timezones (id, name) VALUES (@id, 'Always')");

    [Fact]
    public async Task Levels_CreateGetListUpdateDelete()
    {
        var client = new LevelsManagement.LevelsManagementClient(am.Host.Channel);
        var tz = (await Timezone()).ToString();
        var a = (await client.CreateLevelsAsync(new() { AccessLevel = new() { Name = "A" } })).AccessLevel;
        var b = (await client.CreateLevelsAsync(new() { AccessLevel = new() { Name = "B" } })).AccessLevel;

        // One packet both renames level a (AccessLevel carries its Id) and adds two points, so the
        // single level in the response already shows the new name.
        var packet = new UpdateLevelsRequest.Types.LevelUpdatePacket
        {
            AccessLevel = new() { Id = a.Id, Name = "A 2" },
            Added = new() { AccessPoints = { new AccessPointDescriptor { Name = "Door 1", UnitUid = "u1", TimezoneId = tz }, new AccessPointDescriptor { Name = "Door 2", UnitUid = "u2", TimezoneId = tz } } },
        };
        var updated = await client.UpdateLevelsAsync(new() { AccessLevelsPackets = { packet } });
        // Assert.Single also checks that a packet for one level answers with exactly one level.
        Assert.Equal("A 2", Assert.Single(updated.AccessLevels).Name);

        var got = (await client.GetLevelsAsync(new() { Id = a.Id })).AccessLevel;
        // Order() makes the check independent of the order in which the service returns the
        // points.
        Assert.Equal(["Door 1", "Door 2"], got.AccessPoints.Select(x => x.Name).Order());
        // IncludeAccessPoints asks for the points to be filled in the list: a has the two added
        // above, and b has none.
        var list = await client.ListLevelsAsync(new() { Includes = new() { IncludeAccessPoints = true } });
        Assert.Equal("B", list.Levels.Single(x => x.Id == b.Id).Name);
        Assert.Equal(2, list.Levels.Single(x => x.Id == a.Id).AccessPoints.Count);

        // group_sort orders by its constraints in turn: by name, then the newest first.
        var c = (await client.CreateLevelsAsync(new() { AccessLevel = new() { Name = "B" } })).AccessLevel;
        // Worked case: "A 2" sorts before both "B" levels by name. b and c tie on "B", so SerialId
        // descending puts c, created later, ahead of b.
        var sort = new GroupSort { SortingConstraint = { new SortingConstraint { Id = "Name" }, new SortingConstraint { Id = "SerialId", SortingDirection = SortingDirection.Desc } } };
        var sorted = (await client.ListLevelsAsync(new() { GroupSort = sort })).Levels.Select(x => x.Id);
        // The Where keeps only this test's three ids, since the shared host also holds the level
        // from the other test.
        Assert.Equal([a.Id, c.Id, b.Id], sorted.Where(new[] { a.Id, b.Id, c.Id }.Contains));

        // A removed access point is deleted.
        packet = new() { Guid = a.Id, Removed = new() { AccessPoints = { new AccessPointDescriptor { Id = got.AccessPoints[0].Id, Name = "Door" } } } };
        await client.UpdateLevelsAsync(new() { AccessLevelsPackets = { packet } });
        Assert.Single((await client.GetLevelsAsync(new() { Id = a.Id })).AccessLevel.AccessPoints);

        // Delete answers with the removed levels, two here, and leaves c in the shared host.
        Assert.Equal(2, (await client.DeleteLevelsAsync(new() { Ids = { a.Id, b.Id } })).Levels.Count);
        Assert.DoesNotContain(b.Id, (await client.ListLevelsAsync(new())).Levels.Select(x => x.Id));
        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetLevelsAsync(new() { Id = a.Id }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
        // An AccessLevel with no Name is refused with InvalidArgument.
        e = await Assert.ThrowsAsync<RpcException>(async () => await client.CreateLevelsAsync(new() { AccessLevel = new() }));
        Assert.Equal(StatusCode.InvalidArgument, e.StatusCode);
    }

    [Fact]
    public async Task AccessPoints_CreateGetListUpdateDelete()
    {
        var client = new AccessPointsManagement.AccessPointsManagementClient(am.Host.Channel);
        var tz = (await Timezone()).ToString();
        var level = (await new LevelsManagement.LevelsManagementClient(am.Host.Channel)
            .CreateLevelsAsync(new() { AccessLevel = new() { Name = "Points" } })).AccessLevel;
        // Each point ties a UnitUid to a level and a timezone, so the level is created first and
        // its Id is passed in.
        var x = (await client.CreateAccessPointAsync(new() { AccessPoint = new() { Name = "Gate", UnitUid = "g1", AccessLevelId = level.Id, TimezoneId = tz } })).AccessPoint;
        var y = (await client.CreateAccessPointAsync(new() { AccessPoint = new() { Name = "Turnstile", UnitUid = "t1", AccessLevelId = level.Id, TimezoneId = tz } })).AccessPoint;

        var got = (await client.GetAccessPointAsync(new() { Id = x.Id })).AccessPoint;
        // Comparing tuples checks in one assertion that all four fields come back as created.
        Assert.Equal(("Gate", "g1", level.Id, tz), (got.Name, got.UnitUid, got.AccessLevelId, got.TimezoneId));
        Assert.Contains(y.Id, (await client.ListAccessPointsAsync(new())).AccessPoints.Select(p => p.Id));

        // The update carries the whole descriptor, not only the changed Name.
        var change = new AccessPointDescriptor { Id = x.Id, Name = "Main gate", UnitUid = "g1", AccessLevelId = level.Id, TimezoneId = tz };
        var updated = await client.UpdateAccessPointsAsync(new() { AccessPointPackets = { new UpdateAccessPointsRequest.Types.AccessPointUpdatePacket { AccessPoint = change } } });
        Assert.Equal("Main gate", Assert.Single(updated.AccessPoints).Name);
        Assert.Equal("Main gate", (await client.GetAccessPointAsync(new() { Id = x.Id })).AccessPoint.Name);

        // One call deletes both points, and y is then looked up to show it is gone.
        await client.DeleteAccessPointsAsync(new() { Ids = { x.Id, y.Id } });
        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetAccessPointAsync(new() { Id = y.Id }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
        // Only AccessLevelId is set here, with no Name, UnitUid or TimezoneId, and the service
        // answers InvalidArgument.
        e = await Assert.ThrowsAsync<RpcException>(async () => await client.CreateAccessPointAsync(new() { AccessPoint = new() { AccessLevelId = level.Id } }));
        Assert.Equal(StatusCode.InvalidArgument, e.StatusCode);
    }
}
