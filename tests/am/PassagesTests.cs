/*
 * Sends one batch of passages to the Passage rpc, then asks RegionManagement where each person is.
 * The expected regions follow each person's latest passage time, not their position in the batch.
 * A later passage with an unparsable region id is logged but flags HasErrors and leaves the
 * person's region unchanged.
 */
using Google.Protobuf.WellKnownTypes;
using Ixraren.Am;
using Ixraren.Am.Internal;
using Xunit;

namespace Tests.Am;

/// <summary>Passages from the driver: the batch is logged and each person moves to the region of their last passage.</summary>
public class PassagesTests(AmHost am) : IClassFixture<AmHost>
{
    [Fact]
    public async Task Pass_LogsBatch_MovesPeopleToLastRegion()
    {
        var channel = am.Host.Channel;
        var department = await AmSeed.Department(channel, "D");
        var anna = await AmSeed.Person(channel, department, "Anna");
        var boris = await AmSeed.Person(channel, department, "Boris");
        var hall = await AmSeed.Region(channel, "Hall");
        var lab = await AmSeed.Region(channel, "Lab");
        // The base time is ten minutes back, so the offsets used, from 0 to 9 minutes, all fall in
        // the past.
        var t0 = DateTime.UtcNow.AddMinutes(-10);
        PassageRequest.Types.PassageLog P(string person, string region, int minutes) => new()
        {
            Id = Guid.NewGuid().ToString(), PersonId = person, RegionPassInId = region, AccessPointId = "door-1",
            PassageTime = t0.AddMinutes(minutes).ToTimestamp(),
        };

        var passage = new Passage.PassageClient(channel);
        // The first person's later passage into the lab (offset 5) comes before their earlier one
        // into the hall (offset 0). The lab answer below therefore shows that the region is chosen
        // by time, not by order in the batch.
        var response = await passage.PassAsync(new() { Passages = { P(anna, lab, 5), P(anna, hall, 0), P(boris, hall, 1) } });
        Assert.False(response.HasErrors);
        // One uuid is answered per logged passage, three for three.
        Assert.Equal(3, response.Uuids.Count);

        var regions = new RegionManagement.RegionManagementClient(channel);
        Assert.Equal(lab, (await regions.GetPersonRegionAsync(new() { PersonId = anna })).Region.Id);
        Assert.Equal(hall, (await regions.GetPersonRegionAsync(new() { PersonId = boris })).Region.Id);

        // Harmless mistake: a malformed region id is logged as a passage, moves nobody and flags the response.
        var bad = await passage.PassAsync(new() { Passages = { P(boris, "no-region", 9) } });
        Assert.True(bad.HasErrors);
        // The failed passage left the second person in the hall, where their only valid passage
        // put them.
        Assert.Equal(hall, (await regions.GetPersonRegionAsync(new() { PersonId = boris })).Region.Id);
    }
}
