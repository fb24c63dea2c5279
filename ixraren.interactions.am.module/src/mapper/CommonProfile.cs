/*
 * Registers AutoMapper converters between protobuf message types and .NET types: the nullable
 * wrapper messages, Guid text, Timestamp and TimeOfDay on one side, and nullable primitives, Guid,
 * DateTime, DateTimeOffset and TimeSpan on the other. Other maps that meet these member types use
 * these converters. A wrapper holds either a value or a NullValue marker, and null becomes that
 * marker when writing.
 */
using Ixraren.Am;
using AutoMapper;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Google.Type;
using System.Linq.Expressions;

namespace ixraren.interactions.am.module.mapper
{
    using DateTime = System.DateTime;
    using Timestamp = Google.Protobuf.WellKnownTypes.Timestamp;

    public class CommonProfile : Profile
    {
        public CommonProfile()
        {
            /// From proto to entity
            CreateMap<Ixraren.Am.BoolValue, bool?>().ConvertUsing((x, y) => x?.HasBoolValue_ == true ? x.BoolValue_ : null);
            // The value is read only when HasNumberValue is true, so a null message or an unset
            // value gives null.
            CreateMap<Ixraren.Am.Int32Value, int?>().ConvertUsing((x, y) => x?.HasNumberValue == true ? x.NumberValue : null);
            CreateMap<Ixraren.Am.StringValue, string?>().ConvertUsing((x, y) => x?.HasStringValue_ == true ? x.StringValue_ : null);

            /// From entity to proto
            CreateMap<bool?, Ixraren.Am.BoolValue>().ConvertUsing((x, y) => x.HasValue == true ? new Ixraren.Am.BoolValue { BoolValue_ = x.Value } : new Ixraren.Am.BoolValue { NullValue = Ixraren.Am.NullValue.NullValue });
            // A null input still produces a message carrying NullValue, so the outgoing message is
            // never null.
            CreateMap<int?, Ixraren.Am.Int32Value>().ConvertUsing((x, y) => x.HasValue == true ? new Ixraren.Am.Int32Value { NumberValue = x.Value } : new Ixraren.Am.Int32Value { NullValue = Ixraren.Am.NullValue.NullValue });
            CreateMap<string, Ixraren.Am.StringValue?>().ConvertUsing((x, y) => x != null ? new Ixraren.Am.StringValue { StringValue_ = x } : new Ixraren.Am.StringValue { NullValue = Ixraren.Am.NullValue.NullValue });

            // Between string and Guid
            CreateMap<string, Guid>().ConvertUsing((x, y) => Guid.TryParse(x, out Guid guid) ? guid : Guid.Empty);
            // An empty or all-zero Guid text reads back as null (top-level department, no parent).
            CreateMap<string, Guid?>().ConvertUsing((x, y) => Guid.TryParse(x, out Guid guid) && guid != Guid.Empty ? guid : null);
            CreateMap<Guid, string>().ConvertUsing(x => x.ToString());
            // Null is written as the text of Guid.Empty, which the string-to-Guid? map turns back
            // into null.
            CreateMap<Guid?, string>().ConvertUsing(x => (x ?? Guid.Empty).ToString());

            // Between Timestamp and DateTime
            CreateMap<DateTime, Timestamp>().ConvertUsing(x => Timestamp.FromDateTime(x.ToUniversalTime()));
            // Seconds of zero or below, including the epoch itself with any Nanos, give null.
            CreateMap<Timestamp, DateTime?>().ConvertUsing(x => x != null && x.Seconds > 0 ? x.ToDateTime() : null);
            // Zero or negative seconds fall back to the local current time rather than null;
            // ToDateTime itself yields a UTC value. A missing Timestamp leaves the value as it is.
            CreateMap<Timestamp, DateTime>().ConvertUsing((x, y) => x == null ? y : x.Seconds > 0 ? x.ToDateTime() : DateTime.Now);

            // Between Timestamp and DateTimeOffset
            CreateMap<DateTimeOffset, Timestamp>().ConvertUsing(x => Timestamp.FromDateTimeOffset(x.ToUniversalTime()));
            // Seconds of zero or below give null, and ToDateTimeOffset yields a zero offset.
            CreateMap<Timestamp, DateTimeOffset?>().ConvertUsing(x => x.Seconds > 0 ? x.ToDateTimeOffset() : null);

            // Between TimeOfDay and DateTime
            CreateMap<TimeOfDay, DateTimeOffset>().ConvertUsing(x => new DateTimeOffset(DateOnly.FromDateTime(DateTime.UtcNow), new TimeOnly(x.Hours, x.Minutes, x.Seconds, x.Nanos / 1000000), TimeSpan.Zero));
            // The offset is ignored and only milliseconds survive, so 12:30:05.250 becomes Nanos
            // 250000000.
            CreateMap<DateTimeOffset, TimeOfDay>().ConvertUsing(x => new TimeOfDay { Hours = x.TimeOfDay.Hours, Minutes = x.TimeOfDay.Minutes, Seconds = x.TimeOfDay.Seconds, Nanos = x.TimeOfDay.Milliseconds * 1000000 });
            // The date is today's UTC date, and Nanos are truncated to milliseconds, so 999999
            // nanos become 0 ms.
            CreateMap<TimeOfDay, DateTime>().ConvertUsing(x => new DateTime(DateOnly.FromDateTime(DateTime.UtcNow), new TimeOnly(x.Hours, x.Minutes, x.Seconds, x.Nanos / 1000000), DateTimeKind.Utc));
            // Kind is not converted, so a local DateTime keeps its local time of day.
            CreateMap<DateTime, TimeOfDay>().ConvertUsing(x => new TimeOfDay { Hours = x.TimeOfDay.Hours, Minutes = x.TimeOfDay.Minutes, Seconds = x.TimeOfDay.Seconds, Nanos = x.TimeOfDay.Milliseconds * 1000000 });
            // Nanos are dropped here, so a round trip through TimeSpan loses the milliseconds.
            CreateMap<TimeOfDay, TimeSpan>().ConvertUsing(x => new TimeSpan(x.Hours, x.Minutes, x.Seconds));
            // Whole days are discarded, so a span of 1.02:00:00 becomes Hours 2.
            CreateMap<TimeSpan, TimeOfDay>().ConvertUsing(x => new TimeOfDay { Hours = x.Hours, Minutes = x.Minutes, Seconds = x.Seconds, Nanos = x.Milliseconds * 1000000 });
        }
    }
}
