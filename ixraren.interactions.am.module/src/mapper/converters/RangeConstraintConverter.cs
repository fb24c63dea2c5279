/*
 * Converts range constraints between the protobuf message, whose min, max and default are oneof
 * fields, and the JSON-model record, which holds them as objects. Going to the record, every
 * number is widened to double, so the record receives boxed doubles. Going to protobuf, the
 * runtime type of each value picks the oneof member, and JsonElement values are read as the
 * narrowest numeric type that fits. Min and max are handled as a pair and must share one type or
 * kind to be set at all.
 */
using Ixraren.Am;
using AutoMapper;
using ixraren.data.am.module.models.json_models;
using RangeConstraint = ixraren.data.am.module.models.json_models.RangeConstraint;
using System.Text.Json;

namespace ixraren.interactions.am.module.mapper.converters
{
    public class RangeConstraintConverter :
        ITypeConverter<Ixraren.Am.RangeConstraint, RangeConstraint>,
        ITypeConverter<RangeConstraint, Ixraren.Am.RangeConstraint>
    {
        /// <summary>
        /// Min and max are matched together and converted only when both use the same oneof kind.
        /// For example, MinInt 1 with MaxInt 10 gives (1.0, 10.0), while MinInt with MaxDouble, or
        /// either side unset, falls back to (0.0, 0.0). Int64 and Uint64 values above 2^53 are
        /// rounded by the cast to double, so 9007199254740993 becomes 9007199254740992.
        /// </summary>
        public RangeConstraint Convert(Ixraren.Am.RangeConstraint source, RangeConstraint destination, ResolutionContext context)
        {
            (object minValue, object maxValue) = (source.MinCase, source.MaxCase) switch
            {
                (Ixraren.Am.RangeConstraint.MinOneofCase.MinInt, Ixraren.Am.RangeConstraint.MaxOneofCase.MaxInt) => ((double)source.MinInt, (double)source.MaxInt),
                (Ixraren.Am.RangeConstraint.MinOneofCase.MinDouble, Ixraren.Am.RangeConstraint.MaxOneofCase.MaxDouble) => (source.MinDouble, source.MaxDouble),
                (Ixraren.Am.RangeConstraint.MinOneofCase.MinInt64, Ixraren.Am.RangeConstraint.MaxOneofCase.MaxInt64) => ((double)source.MinInt64, (double)source.MaxInt64),
                (Ixraren.Am.RangeConstraint.MinOneofCase.MinUint64, Ixraren.Am.RangeConstraint.MaxOneofCase.MaxUint64) => ((double)source.MinUint64, (double)source.MaxUint64),
                _ => ((double)0, (double)0)
            };

            // An unset default becomes 0, the same as an explicit zero.
            double defValue = source.DefaultCase switch
            {
                Ixraren.Am.RangeConstraint.DefaultOneofCase.DefaultInt => (double)source.DefaultInt,
                Ixraren.Am.RangeConstraint.DefaultOneofCase.DefaultDouble => source.DefaultDouble,
                Ixraren.Am.RangeConstraint.DefaultOneofCase.DefaultInt64 => (double)source.DefaultInt64,
                Ixraren.Am.RangeConstraint.DefaultOneofCase.DefaultUint64 => (double)source.DefaultUint64,
                _ => 0
            };

            return new RangeConstraint(minValue, maxValue, defValue);
        }

        public Ixraren.Am.RangeConstraint Convert(RangeConstraint source, Ixraren.Am.RangeConstraint destination, ResolutionContext context)
        {
            var result = new Ixraren.Am.RangeConstraint();

            // Narrow integers and int go to DefaultInt, and float goes to DefaultDouble. A default
            // of any other runtime type, including null, leaves the oneof unset.
            switch (source.Default)
            {
                case byte byteValue:
                    result.DefaultInt = byteValue;
                    break;
                case short shortValue:
                    result.DefaultInt = shortValue;
                    break;
                case ushort uShortValue:
                    result.DefaultInt = uShortValue;
                    break;
                case int intValue:
                    result.DefaultInt = intValue;
                    break;
                case long longValue:
                    result.DefaultInt64 = longValue;
                    break;
                case ulong uLongValue:
                    result.DefaultUint64 = uLongValue;
                    break;
                case float floatValue:
                    result.DefaultDouble = floatValue;
                    break;
                case double doubleValue:
                    result.DefaultDouble = doubleValue;
                    break;
                case JsonElement valueJsonEl:
                    switch (valueJsonEl.ValueKind)
                    {
                        // Tried from int upward, so 5 lands in DefaultInt and 3000000000 in
                        // DefaultInt64.
                        case JsonValueKind.Number:
                            if (valueJsonEl.TryGetInt32(out int intValue))
                                result.DefaultInt = intValue;
                            else if (valueJsonEl.TryGetInt64(out long longValue))
                                result.DefaultInt64 = longValue;
                            else if (valueJsonEl.TryGetUInt64(out ulong uLongValue))
                                result.DefaultUint64 = uLongValue;
                            else if (valueJsonEl.TryGetDouble(out double doubleValue))
                                result.DefaultDouble = doubleValue;
                            break;
                        // A JsonElement that is not a number, such as a string or null, still sets
                        // DefaultInt to 0, so DefaultCase becomes DefaultInt rather than None.
                        default:
                            result.DefaultInt = 0;
                            break;
                    }
                    break;
            }

            // Both bounds must have the same runtime type for a case to match. A mixed pair such
            // as (int, long), or a null bound, matches nothing and leaves min and max unset.
            switch ((source.Min, source.Max))
            {
                case (byte minByteValue, byte maxByteValue):
                    (result.MinInt, result.MaxInt) = (minByteValue, maxByteValue);
                    break;
                case (short minShortValue, short maxShortValue):
                    (result.MinInt, result.MaxInt) = (minShortValue, maxShortValue);
                    break;
                case (ushort minUShortValue, ushort maxUShortValue):
                    (result.MinInt, result.MaxInt) = (minUShortValue, maxUShortValue);
                    break;
                case (int minIntValue, int maxIntValue):
                    (result.MinInt, result.MaxInt) = (minIntValue, maxIntValue);
                    break;
                case (long minIntValue, long maxIntValue):
                    (result.MinInt64, result.MaxInt64) = (minIntValue, maxIntValue);
                    break;
                case (ulong minUIntValue, ulong maxUIntValue):
                    (result.MinUint64, result.MaxUint64) = (minUIntValue, maxUIntValue);
                    break;
                case (float minFloatValue, float maxFloatValue):
                    (result.MinDouble, result.MaxDouble) = (minFloatValue, maxFloatValue);
                    break;
                case (double minDoubleValue, double maxDoubleValue):
                    (result.MinDouble, result.MaxDouble) = (minDoubleValue, maxDoubleValue);
                    break;
                // Both elements are read at the same width, and the width grows until both fit.
                // For example, min 5 with max 3000000000 fails the Int32 pair on max and lands as
                // MinInt64 5, MaxInt64 3000000000. The TryGet methods throw
                // InvalidOperationException when an element is not a JSON number.
                case (JsonElement minJsonElement, JsonElement maxJsonElement):
                    if (minJsonElement.TryGetInt32(out int minJsonIntValue) && maxJsonElement.TryGetInt32(out int maxJsonIntValue))
                        (result.MinInt, result.MaxInt) = (minJsonIntValue, maxJsonIntValue);
                    else if (minJsonElement.TryGetInt64(out long minJsonLongValue) && maxJsonElement.TryGetInt64(out long maxJsonLongValue))
                        (result.MinInt64, result.MaxInt64) = (minJsonLongValue, maxJsonLongValue);
                    else if (minJsonElement.TryGetUInt64(out ulong minJsonULongValue) && maxJsonElement.TryGetUInt64(out ulong maxJsonULongValue))
                        (result.MinUint64, result.MaxUint64) = (minJsonULongValue, maxJsonULongValue);
                    else if (minJsonElement.TryGetDouble(out double minJsonDoubleValue) && maxJsonElement.TryGetDouble(out double maxJsonDoubleValue))
                        (result.MinDouble, result.MaxDouble) = (minJsonDoubleValue, maxJsonDoubleValue);
                    break;
            }

            return result;
        }
    }
}
