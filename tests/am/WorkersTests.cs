/*
 * Runs the host's background workers end to end and waits for their effects through the public
 * services. The thumbnail test seeds two people with an 800 by 400 photo and polls until each
 * thumbnail appears at the expected size. The cleaning test starts a second host of its own, whose
 * job schedule arrives through environment variables. On that host it seeds a person, a region and
 * two passages, then polls the passage report and the change feed until both are empty. Eventually
 * is the polling helper both tests share.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ImageMagick;
using Ixraren.Am;
using Ixraren.Am.Dynamic;
using Ixraren.Am.Internal;
using Ixraren.Am.Reports;
using Xunit;

namespace Tests.Am;

/// <summary>Quartz workers: thumbnails for photos stored without one; change and passage cleaning with the archive depth from settings.</summary>
public class WorkersTests(AmHost am) : IClassFixture<AmHost>
{
    [Fact]
    public async Task ThumbnailWorker_MakesMissingThumbnails()
    {
        var channel = am.Host.Channel;
        var department = await AmSeed.Department(channel, "D");
        using var image = new MagickImage(MagickColors.Blue, 800, 400) { Format = MagickFormat.Png };
        var now = DateTime.UtcNow.ToTimestamp();
        var people = new PeopleManagement.PeopleManagementClient(channel);
        var ids = new List<string>();
        // A person created with a photo has no thumbnail until the worker runs (triggered 15 s after the photo change).
        foreach (var name in new[] { "Anna", "Boris" })
            ids.Add((await people.CreatePeopleAsync(new() { Person = new() { Name = name, Surname = "S", DepartmentId = department,
                Photo = new() { Name = name, Blob = ByteString.CopyFrom(image.ToByteArray()), CreatedAt = now, UpdatedAt = now } } })).Person.Id);
        var photos = new PhotosManagement.PhotosManagementClient(channel);
        // Right after creation the worker is expected not to have run yet, so the first person has
        // no thumbnail.
        var e = await Assert.ThrowsAsync<RpcException>(async () => await photos.GetPersonThumbnailAsync(new() { Id = ids[0] }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);

        foreach (var id in ids)
        {
            // GetPersonThumbnail throws until the worker has stored a thumbnail, and Eventually
            // keeps retrying through those errors.
            var thumbnail = await Eventually(async () => (await photos.GetPersonThumbnailAsync(new() { Id = id })).Thumbnail);
            // An 800 by 400 source fitted into 350 keeps its aspect ratio: 350 wide and 400 * 350
            // / 800 = 175 high.
            var info = new MagickImageInfo(thumbnail.Thumbnail.ToByteArray());
            Assert.Equal((350u, 175u), (info.Width, info.Height)); // fits the 350 box
        }
        // Harmless mistake: an unknown person has no thumbnail.
        e = await Assert.ThrowsAsync<RpcException>(async () => await photos.GetPersonThumbnailAsync(new() { Id = Guid.NewGuid().ToString() }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
    }

    [Fact]
    public async Task Cleaning_RemovesChangesAndPassagesOlderThanArchiveDepth()
    {
        // One more "Jobs" entry per cleaning job, given through the environment: every second, with a 20 s archive depth.
        var cleaning = new AmHost();
        var env = new Dictionary<string, string?> { ["IXRAREN_ENV"] = "development" };
        foreach (var (job, i) in new[] { ("DynamicChangesCleaning", 2), ("PassagesCleaning", 3) })
        {
            // Double underscores separate configuration sections, so each key lands under the Jobs
            // entry with index i.
            env[$"Jobs__{i}__name"] = job;
            env[$"Jobs__{i}__cron"] = "* * * * * ?";
            env[$"Jobs__{i}__archive_depth"] = "00:00:20";
        }
        await cleaning.Start(env);
        // The finally disposes the second host even when an assertion inside RunCleaning fails.
        try { await RunCleaning(cleaning.Host.Channel); } finally { await cleaning.DisposeAsync(); }
    }
    async Task RunCleaning(Grpc.Net.Client.GrpcChannel channel)
    {
        var department = await AmSeed.Department(channel, "D");
        var person = await AmSeed.Person(channel, department, "Anna");
        var hall = await AmSeed.Region(channel, "Hall");
        var time = DateTime.UtcNow.AddMinutes(-5);
        // Both passages, five and four minutes in the past, fall inside the report window that
        // Passages asks for.
        await new Passage.PassageClient(channel).PassAsync(new() { Passages =
        {
            new PassageRequest.Types.PassageLog { Id = Guid.NewGuid().ToString(), PersonId = person, RegionPassInId = hall, AccessPointId = "door", PassageTime = time.ToTimestamp() },
            new PassageRequest.Types.PassageLog { Id = Guid.NewGuid().ToString(), PersonId = person, RegionPassInId = hall, AccessPointId = "door", PassageTime = time.AddMinutes(1).ToTimestamp() },
        } });
        // The report is server-streamed in pages of up to 100, so the count is summed over every
        // message rather than taken from the first.
        async Task<int> Passages()
        {
            using var call = new PassageReportsStream.PassageReportsStreamClient(channel).StreamPassagesReport(new()
                { StartDate = time.AddHours(-1).ToTimestamp(), EndDate = DateTime.UtcNow.AddHours(1).ToTimestamp(), Token = new() { PageSize = 100 } });
            var count = 0;
            await foreach (var r in call.ResponseStream.ReadAllAsync()) count += r.Passages.Count;
            return count;
        }
        var feed = new DataUpdates.DataUpdatesClient(channel);
        // The change feed range starts at the first passage time and ends an hour ahead, so it
        // covers everything the seeding produced.
        var range = new ListUpdatesRequest.Types.DateRange { StartedAt = time.ToTimestamp(), EndedAt = DateTime.UtcNow.AddHours(1).ToTimestamp() };
        async Task<int> Changes() => (await feed.ListUpdatesAsync(new() { DateRange = range })).Updates.Count;

        // Younger than the archive depth: kept.
        Assert.Equal(2, await Passages());
        // Only a lower bound is checked, because the exact number of changes the seeding produces
        // is not pinned down here.
        Assert.True(await Changes() >= 3);
        // Older: removed.
        await Eventually(async () => await Passages() == 0 && await Changes() == 0 ? true : throw new InvalidOperationException("not yet"));
        // After cleaning, the person's current region is still the hall, so the test expects
        // cleaning to leave the person's current region assignment in place.
        Assert.Equal(hall, (await new RegionManagement.RegionManagementClient(channel).GetPersonRegionAsync(new() { PersonId = person })).Region.Id);
    }

    /// <summary>
    /// Retries read once a second. The filter swallows failures only while i &lt; 60, so the 61st
    /// failure propagates, which gives at most 61 calls and about a minute of waiting.
    /// </summary>
    private static async Task<T> Eventually<T>(Func<Task<T>> read)
    {
        for (var i = 0; ; i++)
        {
            try { return await read(); }
            catch (Exception) when (i < 60) { await Task.Delay(1000); }
        }
    }
}
