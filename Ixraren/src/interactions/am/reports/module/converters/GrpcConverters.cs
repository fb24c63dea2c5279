/*
 * Converts the reports data models into the gRPC messages of the reports service, with one ToGrpc
 * extension overload per model. Each overload builds a new message with an object initializer,
 * turns ids into strings with ToString and turns times into protobuf Timestamps. The Presence
 * overload calls the DayInfo overload once for each day, so those two must change together. No
 * state is shared, and the overloads can be called in any order.
 */
using Ixraren.Am.Reports;
using ixraren.data.am.module.reports.models;
using Google.Protobuf.WellKnownTypes;



namespace ixraren.interactions.am.reports.module.converters;
using Timestamp = Google.Protobuf.WellKnownTypes.Timestamp;

/// <summary>
/// Maps domain report models to protobuf messages. Proto3 string fields reject null, so every
/// nullable string becomes empty.
/// </summary>
public static class GrpcConverters
{
    /// <summary>
    /// Timestamp.FromDateTime throws unless PassageTime has DateTimeKind.Utc, so callers must pass
    /// UTC times. Nothing in this method converts the time.
    /// </summary>
    public static GrpcPassageRecord ToGrpc(this PassageRecord domain)
    {
        return new GrpcPassageRecord
        {
            DepartmentId = domain.DepartmentId.ToString(),
            DepartmentName = domain.DepartmentName ?? string.Empty,
            Name = domain.Name ?? string.Empty,
            Surname = domain.Surname ?? string.Empty,
            Patronymic = domain.Patronymic ?? string.Empty,
            EnterRegionName = domain.EnterRegionName ?? string.Empty,
            ExitRegionName = domain.ExitRegionName ?? string.Empty,
            PassageTime = Timestamp.FromDateTime(domain.PassageTime)
        };
    }

    /// <summary>
    /// Copies the person, department and region fields, then appends one GrpcDayInfo per DayInfo in
    /// enumeration order. Days keeps that order.
    /// </summary>
    public static GrpcPersonPresence ToGrpc(this Presence domain)
    {
        var grpcPersonPresence = new GrpcPersonPresence
        {
            PersonId = domain.PersonId.ToString(),
            Surname = domain.Surname ?? string.Empty,
            Name = domain.Name ?? string.Empty,
            Patronymic = domain.Patronymic ?? string.Empty,
            DepartmentId = domain.DepartmentId.ToString(),
            DepartmentName = domain.DepartmentName ?? string.Empty,
            RegionId = domain.RegionId.ToString(),
            RegionName = domain.RegionName ?? string.Empty
        };

        // A null DayInfos gives an empty Days list rather than an error.
        if (domain.DayInfos != null)
            foreach (var dayInfo in domain.DayInfos)
                grpcPersonPresence.Days.Add(dayInfo.ToGrpc());

        return grpcPersonPresence;
    }

    /// <summary>
    /// Time goes to ToTimestamp as it is. Unlike CreatedAt in the department statistics overload,
    /// it is not converted to UTC first.
    /// </summary>
    public static GrpcPersonRecord ToGrpc(this PersonRecord domain)
    {
        var record = new GrpcPersonRecord
        {
            PersonId = domain.PersonId.ToString(),
            Surname = domain.Surname ?? string.Empty,
            Name = domain.Name ?? string.Empty,
            Patronymic = domain.Patronymic ?? string.Empty,
            DepartmentId = domain.DepartmentId.ToString(),
            DepartmentName = domain.DepartmentName ?? string.Empty,
            RegionId = domain.RegionId.ToString(),
            RegionName = domain.RegionName ?? string.Empty,
            DateTime = domain.Time.ToTimestamp()
        };

        return record;
    }

    public static GetDepartmentsAreaResponse ToGrpc(this Stat<DepartmentStat> domain)
    {
        // ToUniversalTime puts CreatedAt in UTC, which the Timestamp conversion requires.
        // Processing becomes a millisecond count that keeps any fraction, so 1.5 seconds gives
        // 1500.
        var response = new GetDepartmentsAreaResponse
        {
            CreatedAt = domain.CreatedAt.ToUniversalTime().ToTimestamp(),
            Processing = domain.Processing.TotalMilliseconds,
            GlobalCount = domain.GlobalCount
        };

        // Records is enumerated without a null check, so it must not be null. An empty list gives
        // a response with no DepartmentRecords.
        foreach (var record in domain.Records)
        {
            response.DepartmentRecords.Add(new GetDepartmentsAreaResponse.Types.DepartmentRecord
            {
                Id = record.Id.ToString(),
                PeopleCount = record.PeopleCount,
            });
        }

        return response;
    }

    /// <summary>
    /// FirstEnter and LastExit both go through ToTimestamp. DayTimePresence is copied to
    /// PresenceHours unchanged.
    /// </summary>
    public static GrpcDayInfo ToGrpc(this DayInfo domain)
    {
        return new GrpcDayInfo
        {
            FirstEnter = domain.FirstEnter.ToTimestamp(),
            LastExit = domain.LastExit.ToTimestamp(),
            PresenceHours = domain.DayTimePresence
        };
    }
}
