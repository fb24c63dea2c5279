/*
 * Converts enumeration constraints and their items between the JSON-model records, which hold
 * defaults and values as untyped objects, and the protobuf messages, which hold them in oneof
 * fields. Going to protobuf, the runtime type of the value picks the oneof field: narrow integers
 * widen to Int32, float widens to Double, and a JsonElement is read by its kind. The reverse
 * direction boxes whichever field is set. In both constraint directions the item arrays go back
 * through context.Mapper, so items are converted by whatever map the configuration holds for those
 * item types.
 */
using Ixraren.Am;
using AutoMapper;
using ixraren.lib.environmental.module;
using ixraren.data.am.module.models.json_models;
using System.Text.Json;
using System.Collections.Generic;
using Google.Protobuf.WellKnownTypes;

namespace ixraren.interactions.am.module.mapper.converters
{
    public class EnumConstraintConverter :
        ITypeConverter<EnumerationConstraint, EnumerationConstraints>,
        ITypeConverter<EnumerationConstraints, EnumerationConstraint>,
        ITypeConverter<EnumerationItem, EnumerationConstraintsItem>,
        ITypeConverter<EnumerationConstraintsItem, EnumerationItem>
    {
        public EnumerationConstraints Convert(EnumerationConstraint source, EnumerationConstraints destination, ResolutionContext context)
        {
            Ixraren.Am.EnumerationConstraints result = new();
            var items = context.Mapper.Map<EnumerationConstraintsItem[]>(source.Items);

            // Each matching case sets one oneof member, so DefaultCase reflects it. A default of
            // any other runtime type, such as null, decimal or uint, matches no case and leaves
            // DefaultCase as None. For example, a byte 7 becomes DefaultInt32 = 7 and comes back
            // from the reverse conversion as a boxed int 7, not a byte.
            switch (source.Default)
            {
                case byte byteValue:
                    result.DefaultInt32 = byteValue;
                    break;
                case short shortValue:
                    result.DefaultInt32 = shortValue;
                    break;
                case ushort uShortValue:
                    result.DefaultInt32 = uShortValue;
                    break;
                case int intValue:
                    result.DefaultInt32 = intValue;
                    break;
                case string stringValue:
                    result.DefaultString = stringValue;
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
                case bool boolValue:
                    result.DefaultBool = boolValue;
                    break;
                case JsonElement valueJsonEl:
                    fillJsonValue(valueJsonEl, ref result);
                    break;
            }

            // AddRange is used because a generated repeated field such as Items has no setter.
            result.Items.AddRange(items);

            return result;
        }

        public EnumerationConstraint Convert(EnumerationConstraints source, EnumerationConstraint destination, ResolutionContext context)
        {
            var items = context.Mapper.Map<EnumerationItem[]>(source.Items);
            // An unset oneof gives an empty string as the default. For example, a null default
            // goes out with DefaultCase None and comes back as "".
            object result = source.DefaultCase switch
            {
                Ixraren.Am.EnumerationConstraints.DefaultOneofCase.DefaultString => source.DefaultString,
                Ixraren.Am.EnumerationConstraints.DefaultOneofCase.DefaultInt32 => source.DefaultInt32,
                Ixraren.Am.EnumerationConstraints.DefaultOneofCase.DefaultDouble => source.DefaultDouble,
                Ixraren.Am.EnumerationConstraints.DefaultOneofCase.DefaultBool => source.DefaultBool,
                Ixraren.Am.EnumerationConstraints.DefaultOneofCase.DefaultInt64 => source.DefaultInt64,
                Ixraren.Am.EnumerationConstraints.DefaultOneofCase.DefaultUint64 => source.DefaultUint64,
                _ => ""
            };

            return new EnumerationConstraint(items, result);
        }

        public EnumerationConstraintsItem Convert(EnumerationItem source, EnumerationConstraintsItem destination, ResolutionContext context)
        {
            // Name is copied directly. The value goes into one oneof member chosen by its runtime
            // type, with the same widening as the constraint default.
            EnumerationConstraintsItem result = new()
            {
                Name = source.Name
            };

            switch (source.Value)
            {
                case byte byteValue:
                    result.ValueInt32 = byteValue;
                    break;
                case short shortValue:
                    result.ValueInt32 = shortValue;
                    break;
                case ushort uShortValue:
                    result.ValueInt32 = uShortValue;
                    break;
                case int intValue:
                    result.ValueInt32 = intValue;
                    break;
                case string stringValue:
                    result.ValueString = stringValue;
                    break;
                case float floatValue:
                    result.ValueDouble = floatValue;
                    break;
                case double doubleValue:
                    result.ValueDouble = doubleValue;
                    break;
                case long longValue:
                    result.ValueInt64 = longValue;
                    break;
                case ulong uLongValue:
                    result.ValueUint64 = uLongValue;
                    break;
                case bool boolValue:
                    result.ValueBool = boolValue;
                    break;
                case JsonElement valueJsonEl:
                    fillJsonValue(valueJsonEl, ref result);
                    break;
            }

            return result;
        }

        public EnumerationItem Convert(EnumerationConstraintsItem source, EnumerationItem destination, ResolutionContext context)
        {
            // Same mapping as the constraint default, so an unset ValueCase gives an empty string.
            object result = source.ValueCase switch
            {

                EnumerationConstraintsItem.ValueOneofCase.ValueString => source.ValueString,
                EnumerationConstraintsItem.ValueOneofCase.ValueInt32 => source.ValueInt32,
                EnumerationConstraintsItem.ValueOneofCase.ValueDouble => source.ValueDouble,
                EnumerationConstraintsItem.ValueOneofCase.ValueBool => source.ValueBool,
                EnumerationConstraintsItem.ValueOneofCase.ValueInt64 => source.ValueInt64,
                EnumerationConstraintsItem.ValueOneofCase.ValueUint64 => source.ValueUint64,
                _ => ""
            };

            return new EnumerationItem(source.Name, result);
        }

        /// <summary>
        /// Numbers are tried from the narrowest integer up to double, and the first read that fits
        /// wins, with each branch breaking out of the switch. 42 becomes Int32. 3000000000 fails
        /// Int32 and becomes Int64. 18446744073709551615 fails both signed reads and becomes
        /// Uint64. 1.5 fails every integer read and becomes Double.
        /// </summary>
        static void fillJsonValue(JsonElement el, ref Ixraren.Am.EnumerationConstraints enConst)
        {
            switch (el.ValueKind)
            {
                case JsonValueKind.Number:
                    if (el.TryGetInt32(out int intValue))
                    {
                        enConst.DefaultInt32 = intValue;
                        break;
                    }

                    if (el.TryGetInt64(out long longValue))
                    {
                        enConst.DefaultInt64 = longValue;
                        break;
                    }

                    if (el.TryGetUInt64(out ulong uLongValue))
                    {
                        enConst.DefaultUint64 = uLongValue;
                        break;
                    }

                    if (el.TryGetDouble(out double doubleValue))
                    {
                        enConst.DefaultDouble = doubleValue;
                        break;
                    }

                    // If no read succeeds, no member is set here.
                    break;
                case JsonValueKind.False:
                case JsonValueKind.True:
                    enConst.DefaultBool = el.GetBoolean();
                    break;
                // Strings land here, and so does every other kind. For kinds other than String and
                // Null, GetString throws InvalidOperationException.
                default:
                    enConst.DefaultString = el.GetString()!;
                    break;
            }
        }

        /// <summary>
        /// Mirrors the overload above, but writes to the item's Value members instead of the
        /// constraint's Default members.
        /// </summary>
        static void fillJsonValue(JsonElement el, ref Ixraren.Am.EnumerationConstraintsItem enConst)
        {
            switch (el.ValueKind)
            {
                case JsonValueKind.Number:
                    if (el.TryGetInt32(out int intValue))
                    {
                        enConst.ValueInt32 = intValue;
                        break;
                    }

                    if (el.TryGetInt64(out long longValue))
                    {
                        enConst.ValueInt64 = longValue;
                        break;
                    }

                    if (el.TryGetUInt64(out ulong uLongValue))
                    {
                        enConst.ValueUint64 = uLongValue;
                        break;
                    }

                    if (el.TryGetDouble(out double doubleValue))
                    {
                        enConst.ValueDouble = doubleValue;
                        break;
                    }

                    break;
                case JsonValueKind.False:
                case JsonValueKind.True:
                    enConst.ValueBool = el.GetBoolean();
                    break;
                default:
                    enConst.ValueString = el.GetString()!;
                    break;
            }
        }
    }
}
