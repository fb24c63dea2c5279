/*
 * Builds one day of passages for three people in two departments and two regions, then checks what
 * each report derives from them. Presence, passage and area reports are read as gRPC server
 * streams through Read, which gathers every part and requires a part flagged complete; the same
 * data is then fetched over HTTP/2 routes and parsed by Records. A second test starts its own host
 * with a TZ whose local date differs from the UTC date and checks that a stay still open today is
 * measured only up to now. Passage times are fixed relative to Day, so every expected duration can
 * be worked out by hand.
 */
using System.Net;
using System.Text.Json;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Ixraren.Am;
using Ixraren.Am.Internal;
using Ixraren.Am.Reports;
using Xunit;

namespace Tests.Am;

/// <summary>Reports over gRPC and over HTTP (h2c), on passages of one day.</summary>
public class ReportsTests(AmHost am) : IClassFixture<AmHost>
{
    /// <summary>
    /// UTC midnight, so start and end below cover exactly this one day and passage hours read as
    /// UTC hours.
    /// </summary>
    private static readonly DateTime Day = new(2024, 5, 10, 0, 0, 0, DateTimeKind.Utc);

    [Fact]
    public async Task Reports_OverGrpcAndHttp()
    {
        var channel = am.Host.Channel;
        var root = await AmSeed.Department(channel, "Root");
        var department = (await new DepartmentManagement.DepartmentManagementClient(channel)
            .CreateDepartmentsAsync(new() { Department = new() { Name = "Lab team", DepartmentId = root } })).Department.Id;
        var anna = await AmSeed.Person(channel, department, "Anna");
        var boris = await AmSeed.Person(channel, department, "Boris");
        var vera = await AmSeed.Person(channel, await AmSeed.Department(channel, "Night shift"), "Vera");
        var hall = await AmSeed.Region(channel, "Hall");
        var lab = await AmSeed.Region(channel, "Lab");
        // Builds one passage log at the given hour and minute of Day; an empty string means no
        // region on that side.
        PassageRequest.Types.PassageLog P(string person, string into, string from, int hour, int minute) => new()
        {
            Id = Guid.NewGuid().ToString(), PersonId = person, RegionPassInId = into, RegionPassOutId = from,
            AccessPointId = "door", PassageTime = Day.AddHours(hour).AddMinutes(minute).ToTimestamp(),
        };
        // Anna: into the hall at 10:00, on to the lab at 10:30; Boris: into the hall at 10:10, out at 11:10, in again at 12:10;
        // Vera: out of the lab at 9:00.
        await new Passage.PassageClient(channel).PassAsync(new() { Passages = { P(anna, hall, "", 10, 0), P(anna, lab, hall, 10, 30), P(boris, hall, "", 10, 10), P(boris, "", hall, 11, 10), P(boris, hall, "", 12, 10), P(vera, "", lab, 9, 0) } });
        var start = Day.ToTimestamp();
        var end = Day.AddDays(1).ToTimestamp();
        var page = new PageToken { PageSize = 100 };

        var presence = new PresenceReportsStream.PresenceReportsStreamClient(channel);
        var full = await Read(presence.StreamPresenceReport(new() { DepartmentIds = { department }, RegionId = hall, StartDate = start, EndDate = end, Token = page }).ResponseStream, r => r.People, r => r.IsComplete);
        Assert.Equal(new[] { "Anna", "Boris" }, full.Select(p => p.Name).Order());
        // Both rows name the hall and Lab team and cover one day; Vera is left out because she is
        // in another department.
        Assert.All(full, p => Assert.Equal(("Hall", "Lab team", 1), (p.RegionName, p.DepartmentName, p.Days.Count)));
        var annaDay = Assert.Single(full.Single(p => p.PersonId == anna).Days);
        // 1800 is the number of seconds from Anna's 10:00 entry to her 10:30 move into the lab,
        // which is also her last exit.
        Assert.Equal((1800d, Day.AddHours(10), Day.AddHours(10.5)), (annaDay.PresenceHours, annaDay.FirstEnter.ToDateTime(), annaDay.LastExit.ToDateTime()));
        // Boris's open stay is closed at the day's end: 1 h, then 11 h 50 min.
        Assert.Equal(46200d, Assert.Single(full.Single(p => p.PersonId == boris).Days).PresenceHours);
        var simple = await Read(presence.StreamSimplePresenceReport(new() { PeopleIds = { anna }, RegionId = hall, StartDate = start, EndDate = end, Token = page }).ResponseStream, r => r.People, r => r.IsComplete);
        Assert.Equal(1800, Assert.Single(Assert.Single(simple).Days).PresenceHours);
        // A row whose first passage leaves the region still names that region.
        var leaving = new PresenceReportRequest { PeopleIds = { vera }, RegionId = lab, StartDate = start, EndDate = end, Token = page };
        // Vera's only passage leaves the lab at 9:00, with no entry before it.
        Assert.Equal(lab, Assert.Single(await Read(presence.StreamPresenceReport(leaving).ResponseStream, r => r.People, r => r.IsComplete)).RegionId);
        Assert.Equal(lab, Assert.Single(await Read(presence.StreamSimplePresenceReport(leaving).ResponseStream, r => r.People, r => r.IsComplete)).RegionId);

        var passages = await Read(new PassageReportsStream.PassageReportsStreamClient(channel)
            .StreamPassagesReport(new() { DepartmentIds = { department }, StartDate = start, EndDate = end, Token = page }).ResponseStream, r => r.Passages, r => r.IsComplete);
        // In time order: 10:00, 10:10, 10:30, 11:10, 12:10; Vera's 9:00 passage is left out by the
        // department filter, and a missing region is an empty name.
        Assert.Equal(new[] { ("Anna", "Hall", ""), ("Boris", "Hall", ""), ("Anna", "Lab", "Hall"), ("Boris", "", "Hall"), ("Boris", "Hall", "") }, passages.Select(p => (p.Name, p.EnterRegionName, p.ExitRegionName)));

        var area = new AreaReportsStream.AreaReportsStreamClient(channel);
        var inHall = await Read(area.StreamAreaInfoReport(new() { Area = new() { RegionIds = { hall } }, StartDate = start, EndDate = end, Token = page }).ResponseStream, r => r.People, r => r.IsComplete);
        // At the day's end Boris's last passage is back into the hall while Anna has moved to the
        // lab, so only he is there.
        Assert.Equal(boris, Assert.Single(inHall).PersonId);
        var stat = await area.DepartmentsAreaReportAsync(new() { DepartmentConstraints = { new GetDepartmentsAreaRequest.Types.GrpcDepartmentConstraint { Id = root, UseRecurse = true } } });
        // With UseRecurse the root counts Lab team's Anna and Boris; Vera's Night shift is a
        // separate department.
        Assert.Equal(2, stat.DepartmentRecords.Single(r => r.Id == root).PeopleCount);

        // Harmless mistake: a presence report without a region is refused.
        var e = await Assert.ThrowsAsync<RpcException>(() => Read(presence.StreamPresenceReport(new() { StartDate = start, EndDate = end, Token = page }).ResponseStream, r => r.People, r => r.IsComplete));
        // The refusal arrives as StatusCode.Internal, which this test pins.
        Assert.Equal(StatusCode.Internal, e.StatusCode);

        // HTTP routes and the Swagger document, over h2c.
        using var http = new HttpClient { BaseAddress = new($"http://localhost:{am.Host.Port}"), DefaultRequestVersion = HttpVersion.Version20, DefaultVersionPolicy = HttpVersionPolicy.RequestVersionExact };
        var range = "from=2024-05-10T00:00:00Z&to=2024-05-11T00:00:00Z&size=100";
        // With no department filter the HTTP passages route returns all six passages, Vera's
        // included.
        Assert.Equal(6, (await Records(http, $"/am/reports/passages/?{range}")).Length);
        // The route's regionId and department give the same two people as the gRPC presence
        // report.
        Assert.Equal(2, (await Records(http, $"/am/reports/presence/departments/{department}?regionId={hall}&{range}")).Length);
        Assert.Equal("Boris", (await Records(http, $"/am/reports/regions/{hall}?{range}")).Single().GetProperty("name").GetString());
        // Dates without a zone, as the README gives them.
        Assert.Contains((await Records(http, "/am/reports/audit/?from=2020-01-01&to=2030-01-01&size=100")), r => r.GetProperty("changesType").GetString() == "Person");
        Assert.Contains("Report subsystem", await http.GetStringAsync("/swagger/v1/swagger.json"));
        // Harmless mistake: the presence route without regionId is a bad request.
        Assert.Equal(HttpStatusCode.BadRequest, (await http.GetAsync($"/am/reports/presence/departments/{department}?{range}")).StatusCode);
    }

    [Fact]
    public async Task SimplePresence_OpenStayToday_EndsNow_WhereTheLocalDateIsNotTheUtcDate()
    {
        // A zone whose date differs from UTC's at this hour: UTC-12 before 11:00 UTC, UTC+14 from then on.
        var zoned = new AmHost();
        // Worked: at 05:00 UTC, Etc/GMT+12 reads 17:00 on the day before; at 15:00 UTC, Etc/GMT-14
        // reads 05:00 on the day after.
        await zoned.Start(new() { ["IXRAREN_ENV"] = "development", ["TZ"] = DateTime.UtcNow.Hour < 11 ? "Etc/GMT+12" : "Etc/GMT-14" });
        try
        {
            var channel = zoned.Host.Channel;
            var anna = await AmSeed.Person(channel, await AmSeed.Department(channel, "D"), "Anna");
            var hall = await AmSeed.Region(channel, "Hall");
            // The entry is ten minutes ago and is never closed, so the stay stays open.
            var entered = DateTime.UtcNow.AddMinutes(-10);
            await new Passage.PassageClient(channel).PassAsync(new() { Passages = { new PassageRequest.Types.PassageLog
                { Id = Guid.NewGuid().ToString(), PersonId = anna, RegionPassInId = hall, AccessPointId = "door", PassageTime = entered.ToTimestamp() } } });
            var request = new PresenceReportRequest { PeopleIds = { anna }, RegionId = hall, StartDate = entered.AddHours(-1).ToTimestamp(), EndDate = entered.AddHours(1).ToTimestamp(), Token = new() { PageSize = 10 } };
            var simple = await Read(new PresenceReportsStream.PresenceReportsStreamClient(channel).StreamSimplePresenceReport(request).ResponseStream, r => r.People, r => r.IsComplete);
            // The stay that is still open today is measured up to now, not to the next midnight.
            Assert.InRange(Assert.Single(Assert.Single(simple).Days).PresenceHours, 590, 900);
        }
        finally { await zoned.DisposeAsync(); }
    }

    /// <summary>
    /// Collects the items of every streamed response; done is ORed so that any part flagged
    /// complete counts, and an error status from the server is thrown out of ReadAllAsync.
    /// </summary>
    private static async Task<List<T>> Read<TResponse, T>(IAsyncStreamReader<TResponse> stream, Func<TResponse, IEnumerable<T>> items, Func<TResponse, bool> complete)
    {
        var all = new List<T>();
        var done = false;
        await foreach (var response in stream.ReadAllAsync())
        {
            all.AddRange(items(response));
            done |= complete(response);
        }
        Assert.True(done);
        return all;
    }

    private static async Task<JsonElement[]> Records(HttpClient http, string url)
    {
        using var json = JsonDocument.Parse(await http.GetStringAsync(url));
        // Clone copies each element out of the JsonDocument, which is disposed when this method
        // returns.
        return [.. json.RootElement.GetProperty("records").EnumerateArray().Select(r => r.Clone())];
    }
}
