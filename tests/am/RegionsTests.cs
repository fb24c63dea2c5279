/*
 * Exercises the region service over the shared host's gRPC channel: creating nested regions,
 * updating them by whole descriptor or by a Guid packet that only adds children, and checking that
 * the unary list and the stream return the same ids. A second test records passages through the
 * passage service and then reads who is in a region, where one person is, and the person–region
 * links. The last test checks that a region without a name is refused. All tests in the class
 * share one AmHost fixture, so listings may hold regions made by other tests.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Ixraren.Am;
using Ixraren.Am.Internal;
using Xunit;
namespace Tests.Am;

/// <summary>Regions, and the people in them (links are made by passages, as the driver reports them).</summary>
public class RegionsTests(AmHost am) : IClassFixture<AmHost>
{
    [Fact]
    public async Task Regions_CrudAndStream()
    {
        var client = new RegionManagement.RegionManagementClient(am.Host.Channel);
        // Each create returns the stored region, and its Id is what later calls name; the floor's
        // ParentId set to this Id makes it a child.
        var building = (await client.CreateRegionsAsync(new() { Region = new() { Name = "Building", Description = "Main" } })).Region;
        var floor = (await client.CreateRegionsAsync(new() { Region = new() { Name = "Floor", ParentId = building.Id } })).Region;
        Assert.Equal(building.Id, floor.ParentId);

        var update = new UpdateRegionsRequest();
        // A packet carrying a whole Region is matched by Id and overwrites its fields; ParentId is
        // sent again alongside the new name.
        update.RegionPackets.Add(new UpdateRegionsRequest.Types.RegionUpdatePacket
        {
            Region = new() { Id = floor.Id, Name = "First floor", ParentId = building.Id },
        });
        Assert.Equal("First floor", Assert.Single((await client.UpdateRegionsAsync(update)).Regions).Name);

        var got = (await client.GetRegionsAsync(new() { Id = floor.Id })).Region;
        Assert.Equal(("First floor", building.Id), (got.Name, got.ParentId));
        // The floor's update left the building's description untouched.
        Assert.Equal("Main", (await client.GetRegionsAsync(new() { Id = building.Id })).Region.Description);

        // A packet naming the building by Guid adds a region to it and leaves its fields as they are.
        var annex = (await client.CreateRegionsAsync(new() { Region = new() { Name = "Annex" } })).Region;
        var adding = new UpdateRegionsRequest();
        adding.RegionPackets.Add(new UpdateRegionsRequest.Types.RegionUpdatePacket { Guid = building.Id, Added = new() { Regions = { annex } } });
        // The building has no parent, so the single returned region whose ParentId is the building
        // must be the annex just moved under it.
        Assert.Equal(building.Id, Assert.Single((await client.UpdateRegionsAsync(adding)).Regions).ParentId);
        Assert.Equal(building.Id, (await client.GetRegionsAsync(new() { Id = annex.Id })).Region.ParentId);
        var kept = (await client.GetRegionsAsync(new() { Id = building.Id })).Region;
        Assert.Equal(("Building", "Main"), (kept.Name, kept.Description));

        var list = await client.ListRegionsAsync(new() { Token = new() { PageSize = 10 } });
        // The shared fixture may hold more regions, so this only checks that these two names are
        // among the first ten listed.
        Assert.Subset(list.Regions.Select(x => x.Name).ToHashSet(), new HashSet<string> { "Building", "First floor" });
        using var stream = client.StreamRegions(new() { Token = new() { PageSize = 10 } });
        var streamed = new List<RegionDescriptor>();
        await foreach (var part in stream.ResponseStream.ReadAllAsync()) streamed.AddRange(part.Regions);
        // Both sides are sorted, because the order of the list and of the streamed parts is not
        // asserted, only that they hold the same ids.
        Assert.Equal(list.Regions.Select(x => x.Id).Order(), streamed.Select(x => x.Id).Order());

        await client.DeleteRegionsAsync(new() { Ids = { floor.Id } });
        // ResponseAsync is awaited so the server's NotFound surfaces as an RpcException that
        // Assert.ThrowsAsync can catch.
        var missing = await Assert.ThrowsAsync<RpcException>(() => client.GetRegionsAsync(new() { Id = floor.Id }).ResponseAsync);
        Assert.Equal(StatusCode.NotFound, missing.StatusCode);
    }

    [Fact]
    public async Task Regions_PeopleInRegion()
    {
        var channel = am.Host.Channel;
        var regions = new RegionManagement.RegionManagementClient(channel);
        var hall = (await regions.CreateRegionsAsync(new() { Region = new() { Name = "Hall" } })).Region.Id;
        var lab = (await regions.CreateRegionsAsync(new() { Region = new() { Name = "Lab" } })).Region.Id;
        var department = (await new DepartmentManagement.DepartmentManagementClient(channel)
            .CreateDepartmentsAsync(new() { Department = new() { Name = "D" } })).Department.Id;
        var people = new PeopleManagement.PeopleManagementClient(channel);
        // A person needs a department, so one is made first and each helper call returns the new
        // person's id.
        async Task<string> Person(string name) => (await people.CreatePeopleAsync(new()
            { Person = new() { Name = name, Surname = "S", DepartmentId = department } })).Person.Id;
        var anna = await Person("Anna");
        var boris = await Person("Boris");
        var vera = await Person("Vera");
        var now = DateTime.UtcNow;
        // Each log only enters a region (no exit region) and gets a fresh Id; all three share the
        // same time.
        PassageRequest.Types.PassageLog Pass(string person, string region) => new()
        {
            Id = Guid.NewGuid().ToString(), PersonId = person, RegionPassInId = region, AccessPointId = "door", PassageTime = now.ToTimestamp(),
        };
        await new Passage.PassageClient(channel).PassAsync(new() { Passages = { Pass(anna, lab), Pass(boris, lab), Pass(vera, hall) } });

        Assert.Equal(lab, (await regions.GetPersonRegionAsync(new() { PersonId = anna })).Region.Id);
        var inLab = await regions.ListPeopleInRegionAsync(new() { RegionId = lab, Token = new() { PageSize = 10 } });
        // Anna and Boris entered the lab and Vera the hall, so the lab holds exactly those two
        // ids.
        Assert.Equal(new[] { anna, boris }.Order(), inLab.PersonIds.Order());

        using var stream = regions.ListPeopleInRegionEx(new() { RegionId = lab, Token = new() { PageSize = 10 } });
        var streamed = new List<PersonDescriptor>();
        await foreach (var part in stream.ResponseStream.ReadAllAsync()) streamed.AddRange(part.People);
        Assert.Equal(new[] { "Anna", "Boris" }, streamed.Select(x => x.Name).Order());

        var links = await regions.ListPeopleRegionAsync(new() { Token = new() { PageSize = 10 } });
        // Only this test records passages in this fixture, so there is one link for each of the
        // three people.
        Assert.Equal(3, links.PersonRegionLinks.Count);
        Assert.Equal(hall, links.PersonRegionLinks.Single(x => x.PersonId == vera).RegionId);
    }

    [Fact]
    public async Task Region_WithoutName_IsInvalid()
    {
        var client = new RegionManagement.RegionManagementClient(am.Host.Channel);
        // The region is sent empty, with no name at all.
        var error = await Assert.ThrowsAsync<RpcException>(() => client.CreateRegionsAsync(new() { Region = new() }).ResponseAsync);
        Assert.Equal(StatusCode.InvalidArgument, error.StatusCode);
    }
}
