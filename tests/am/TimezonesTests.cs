/*
 * Exercises the timezone services over the shared host: timezones with a weekly schedule or a
 * shift schedule, updates through packets that rename, add or remove intervals, and the separate
 * weekly-interval and shift-interval services. Interval and Shift build the interval descriptors,
 * with hours only and fixed remaining fields. The update tests show that a packet carrying a whole
 * Timezone is matched by Id and returned, that a Guid-only packet changes intervals without being
 * returned, and that a batch with an unknown timezone keeps none of its changes. Other tests check
 * that a timezone without a schedule is refused and that interval CRUD and listing work per
 * timezone.
 */
using Google.Type;
using Grpc.Core;
using Ixraren.Am;
using Xunit;
namespace Tests.Am;

/// <summary>Timezones with weekly and shift schedules, weekly intervals and shift intervals.</summary>
public class TimezonesTests(AmHost am) : IClassFixture<AmHost>
{
    /// <summary>
    /// Only whole hours are set; timezoneId defaults to empty for intervals sent inside a new
    /// timezone, and the standalone interval service is given the owning id.
    /// </summary>
    private static IntervalDescriptor Interval(string name, int from, int to, string timezoneId = "") =>
        new() { Name = name, TimezoneId = timezoneId, StartedAt = new() { Hours = from }, EndedAt = new() { Hours = to }, DailyMask = 31 };

    /// <summary>
    /// Every shift starts on the same StartedDay, whose year is checked after reading back.
    /// </summary>
    private static ShiftIntervalDescriptor Shift(string name, int from, int to, string timezoneId) => new()
    {
        Name = name, TimezoneId = timezoneId, StartedAt = new() { Hours = from }, EndedAt = new() { Hours = to },
        StartedDay = new Date { Year = 2024, Month = 1, Day = 1 }, Period = 4,
    };

    [Fact]
    public async Task Timezones_WithWeeklyAndShiftSchedules()
    {
        var client = new TimezonesManagement.TimezonesManagementClient(am.Host.Channel);
        var morning = new WeeklyScheduleDescriptor { Intervals = { Interval("Morning", 8, 12) } };
        var weekly = (await client.CreateTimezoneAsync(new() { Timezone = new() { Name = "Weekly", WeeklySchedule = morning } })).Timezone;
        var shiftId = Guid.NewGuid().ToString();
        var day = new ShiftScheduleDescriptor { Intervals = { Shift("Day", 8, 20, shiftId) } };
        // The shift timezone is created with an Id chosen here, so its intervals can name it
        // before it exists; the next line checks the server kept it.
        var shift = (await client.CreateTimezoneAsync(new() { Timezone = new() { Id = shiftId, Name = "Shift", ShiftSchedule = day } })).Timezone;
        Assert.Equal(shiftId, shift.Id);

        var update = new UpdateTimezonesRequest();
        update.TimezonePackets.Add(new UpdateTimezonesRequest.Types.TimezoneUpdatePacket
        {
            Timezone = new() { Id = weekly.Id, Name = "Weekly 5/2" },
            Added = new() { WeeklySchedule = new() { Intervals = { Interval("Evening", 13, 17) } } },
        });
        // This packet names the shift timezone only by Guid and adds the Night interval without
        // touching its fields.
        update.TimezonePackets.Add(new UpdateTimezonesRequest.Types.TimezoneUpdatePacket
        {
            Guid = shift.Id, Added = new() { ShiftSchedule = new() { Intervals = { Shift("Night", 20, 23, shiftId) } } },
        });
        var updated = await client.UpdateTimezonesAsync(update);
        // Only the packet carrying a Timezone is answered with it; the Guid-only packet adds
        // nothing to the response.
        Assert.Equal("Weekly 5/2", Assert.Single(updated.Timezones).Name);

        var got = (await client.GetTimezoneAsync(new() { Id = weekly.Id })).Timezone;
        Assert.Equal("Weekly 5/2", got.Name);
        // Evening came from the update and Morning from the create; the names are sorted because
        // their order is not asserted.
        Assert.Equal(new[] { "Evening", "Morning" }, got.WeeklySchedule.Intervals.Select(x => x.Name).Order());
        var gotShift = (await client.GetTimezoneAsync(new() { Id = shift.Id })).Timezone;
        Assert.Equal(new[] { "Day", "Night" }, gotShift.ShiftSchedule.Intervals.Select(x => x.Name).Order());

        // Without both include flags the listed timezones would not be checked with their
        // intervals; here each must show two.
        var list = await client.ListTimezonesAsync(new()
        {
            Includes = new() { IncludeTimezoneIntervals = true, IncludeTimezoneShiftworkIntervals = true },
            Token = new() { PageSize = 10 },
        });
        Assert.Contains(list.Timezones, x => x.Id == shift.Id && x.ShiftSchedule.Intervals.Count == 2);
        Assert.Contains(list.Timezones, x => x.Id == weekly.Id && x.WeeklySchedule.Intervals.Count == 2);

        // Removing a weekly interval through the update.
        var removed = new WeeklyScheduleDescriptor();
        // The interval is taken from the read-back timezone so that it carries the Id the server
        // gave it.
        removed.Intervals.Add(got.WeeklySchedule.Intervals.Single(x => x.Name == "Evening"));
        var removal = new UpdateTimezonesRequest();
        removal.TimezonePackets.Add(new UpdateTimezonesRequest.Types.TimezoneUpdatePacket
        {
            Guid = weekly.Id, Removed = new() { WeeklySchedule = removed },
        });
        await client.UpdateTimezonesAsync(removal);
        got = (await client.GetTimezoneAsync(new() { Id = weekly.Id })).Timezone;
        Assert.Equal("Morning", Assert.Single(got.WeeklySchedule.Intervals).Name);

        // An interval added beside the update of an unknown timezone is not kept.
        var failing = new UpdateTimezonesRequest();
        failing.TimezonePackets.Add(new UpdateTimezonesRequest.Types.TimezoneUpdatePacket
        {
            Guid = weekly.Id, Added = new() { WeeklySchedule = new() { Intervals = { Interval("Late", 18, 20) } } },
        });
        // No timezone has this fresh Id, so this packet makes the whole call fail.
        failing.TimezonePackets.Add(new UpdateTimezonesRequest.Types.TimezoneUpdatePacket { Timezone = new() { Id = Guid.NewGuid().ToString(), Name = "Ghost" } });
        await Assert.ThrowsAsync<RpcException>(() => client.UpdateTimezonesAsync(failing).ResponseAsync);
        got = (await client.GetTimezoneAsync(new() { Id = weekly.Id })).Timezone;
        // The Late interval from the first packet of the failed batch was not kept.
        Assert.Equal("Morning", Assert.Single(got.WeeklySchedule.Intervals).Name);

        var deleted = await client.DeleteTimezonesAsync(new() { Ids = { weekly.Id, shift.Id } });
        // The delete answers with the two timezones it removed.
        Assert.Equal(2, deleted.Timezones.Count);
        var missing = await Assert.ThrowsAsync<RpcException>(() => client.GetTimezoneAsync(new() { Id = weekly.Id }).ResponseAsync);
        Assert.Equal(StatusCode.NotFound, missing.StatusCode);
    }

    [Fact]
    public async Task Timezone_WithoutSchedule_IsInvalid()
    {
        var client = new TimezonesManagement.TimezonesManagementClient(am.Host.Channel);
        // Only a name is given, with neither a weekly nor a shift schedule.
        var error = await Assert.ThrowsAsync<RpcException>(() => client.CreateTimezoneAsync(new() { Timezone = new() { Name = "None" } }).ResponseAsync);
        Assert.Equal(StatusCode.InvalidArgument, error.StatusCode);
    }

    [Fact]
    public async Task WeeklyIntervals_CrudAndList()
    {
        var timezones = new TimezonesManagement.TimezonesManagementClient(am.Host.Channel);
        // The timezone is created with a Base interval, so the list below holds three.
        var tz = (await timezones.CreateTimezoneAsync(new() { Timezone = new() { Name = "Intervals",
            WeeklySchedule = new() { Intervals = { Interval("Base", 0, 1) } } } })).Timezone;
        var client = new TimezoneIntervalsManagement.TimezoneIntervalsManagementClient(am.Host.Channel);
        var first = (await client.CreateTimezoneIntervalAsync(new() { Interval = Interval("First", 9, 10, tz.Id) })).Interval;
        var second = (await client.CreateTimezoneIntervalAsync(new() { Interval = Interval("Second", 11, 12, tz.Id) })).Interval;

        var got = (await client.GetTimezoneIntervalAsync(new() { Id = first.Id })).Interval;
        Assert.Equal(("First", tz.Id, 9, 10), (got.Name, got.TimezoneId, got.StartedAt.Hours, got.EndedAt.Hours));

        // The update sends the whole descriptor read back, with a new name and end hour.
        got.Name = "First renamed";
        got.EndedAt = new() { Hours = 11 };
        var updated = await client.UpdateTimezoneIntervalsAsync(new() { Intervals = { got } });
        Assert.Equal("First renamed", Assert.Single(updated.Intervals).Name);

        var list = await client.ListTimezoneIntervalsAsync(new() { TimezoneId = tz.Id, Token = new() { PageSize = 10 } });
        Assert.Equal(new[] { "Base", "First renamed", "Second" }, list.Intervals.Select(x => x.Name).Order());
        // The listed copy shows the new end hour, not only the update's reply.
        Assert.Equal(11, list.Intervals.Single(x => x.Id == first.Id).EndedAt.Hours);

        // Base is left in place; deleting the other two makes Get on either one NotFound.
        await client.DeleteTimezoneIntervalsAsync(new() { Ids = { first.Id, second.Id } });
        var missing = await Assert.ThrowsAsync<RpcException>(() => client.GetTimezoneIntervalAsync(new() { Id = second.Id }).ResponseAsync);
        Assert.Equal(StatusCode.NotFound, missing.StatusCode);
    }

    [Fact]
    public async Task ShiftIntervals_CrudAndList()
    {
        var timezones = new TimezonesManagement.TimezonesManagementClient(am.Host.Channel);
        var tzId = Guid.NewGuid().ToString();
        // The id is chosen before the create so the Base shift inside it can name its own
        // timezone.
        await timezones.CreateTimezoneAsync(new() { Timezone = new() { Id = tzId, Name = "Shifts",
            ShiftSchedule = new() { Intervals = { Shift("Base", 0, 1, tzId) } } } });
        var client = new TimezoneShiftIntervalsManagement.TimezoneShiftIntervalsManagementClient(am.Host.Channel);
        var first = (await client.CreateTimezoneShiftIntervalAsync(new() { Interval = Shift("First", 8, 20, tzId) })).Interval;
        var second = (await client.CreateTimezoneShiftIntervalAsync(new() { Interval = Shift("Second", 20, 23, tzId) })).Interval;

        var got = (await client.GetTimezoneShiftIntervalAsync(new() { Id = first.Id })).Interval;
        // The read-back shift keeps Period 4, its hours and the 2024 StartedDay set by Shift.
        Assert.Equal(("First", tzId, 4, 8, 20, 2024), (got.Name, got.TimezoneId, got.Period, got.StartedAt.Hours, got.EndedAt.Hours, got.StartedDay.Year));

        // Only Period changes; the rest of the descriptor is sent back as read.
        got.Period = 3;
        var updated = await client.UpdateTimezoneShiftIntervalsAsync(new() { Intervals = { got } });
        Assert.Equal(3, Assert.Single(updated.Intervals).Period);

        var list = await client.ListTimezoneShiftIntervalsAsync(new() { TimezoneId = tzId, Token = new() { PageSize = 10 } });
        Assert.Equal(new[] { "Base", "First", "Second" }, list.Intervals.Select(x => x.Name).Order());
        // The list shows the Period of 3 set by the update.
        Assert.Equal(3, list.Intervals.Single(x => x.Id == first.Id).Period);

        await client.DeleteTimezoneShiftIntervalsAsync(new() { Ids = { first.Id, second.Id } });
        var missing = await Assert.ThrowsAsync<RpcException>(() => client.GetTimezoneShiftIntervalAsync(new() { Id = first.Id }).ResponseAsync);
        Assert.Equal(StatusCode.NotFound, missing.StatusCode);
    }
}
