/*
 * Converts property values between protobuf value oneofs and the JSON text held in a scheme's
 * DefaultValue and an entry's Value. Toward the models, the set oneof case is serialized with
 * System.Text.Json, so a string is stored quoted and a number or bool as its literal; when no case
 * is set, the result is null. Toward the descriptors, the JSON is parsed and its kind picks the
 * oneof case. Because that case is chosen from the text alone, a round trip can change it: a
 * ValueInt64 of 5 comes back as ValueInt32.
 */
using AutoMapper;
using ixraren.data.am.module.models;
using System.Text.Json;

namespace ixraren.interactions.am.module.mapper;

internal class ValueProcessor : IValueResolver<Ixraren.Am.PropertyDescriptor, PropertySchemeOutput, string>,
		IValueResolver<Ixraren.Am.PropertyValueDescriptor, EntryPropertyOutput, string>,
		IMappingAction<EntryPropertyOutput, Ixraren.Am.PropertyValueDescriptor>,
		IMappingAction<Ixraren.Am.PropertyValueDescriptor, EntryPropertyOutput>,
		IMappingAction<PropertySchemeOutput, Ixraren.Am.PropertyDescriptor>,
        IMappingAction<Ixraren.Am.PropertyDescriptor, PropertySchemeOutput>
{
	/// <summary>
	/// Acts as the member resolver for DefaultValue; the profile's not-null condition drops a null
	/// result, which keeps the stored default.
	/// </summary>
	public string? Resolve(Ixraren.Am.PropertyDescriptor source, PropertySchemeOutput destination, string? destMember, ResolutionContext context)
	{
		string? result = null;

		result = source.ValueCase switch
		{
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueString => JsonSerializer.Serialize(source.ValueString),
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueInt32 => JsonSerializer.Serialize(source.ValueInt32),
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueDouble => JsonSerializer.Serialize(source.ValueDouble),
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueBool => JsonSerializer.Serialize(source.ValueBool),
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueInt64 => JsonSerializer.Serialize(source.ValueInt64),
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueUint64 => JsonSerializer.Serialize(source.ValueUint64),
			_ => null
		};

		return result;
	}

    /// <summary>
    /// Applies the same case switch to value descriptors. For example, ValueBool true gives the
    /// text true, and ValueString abc gives "abc" with the quotes.
    /// </summary>
    public string? Resolve(Ixraren.Am.PropertyValueDescriptor source, EntryPropertyOutput destination, string? destMember, ResolutionContext context)
	{
		string? result = null;

		result = source.ValueCase switch
		{
			Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueString => JsonSerializer.Serialize(source.ValueString),
			Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueInt32 => JsonSerializer.Serialize(source.ValueInt32),
			Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueDouble => JsonSerializer.Serialize(source.ValueDouble),
			Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueBool => JsonSerializer.Serialize(source.ValueBool),
            Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueInt64 => JsonSerializer.Serialize(source.ValueInt64),
            Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueUint64 => JsonSerializer.Serialize(source.ValueUint64),
            _ => null
		};

        return result;
	}

	/// <summary>
	/// A null DefaultValue leaves the descriptor's value oneof unset. Text that is not valid JSON
	/// makes Deserialize throw a JsonException.
	/// </summary>
	public void Process(PropertySchemeOutput source, Ixraren.Am.PropertyDescriptor destination, ResolutionContext context)
	{
		if (source.DefaultValue == null)
		{
			return;
		}

		var element = JsonSerializer.Deserialize<JsonElement>(source.DefaultValue);
    
		switch (element.ValueKind)
		{
			// A number goes to the narrowest case that holds it, trying int, then long, then
			// ulong, then double. So 7 gives ValueInt32, 3000000000 gives ValueInt64,
			// 18446744073709551615 gives ValueUint64 and 2.5 gives ValueDouble. The order matters
			// because any int also fits the wider types.
			case JsonValueKind.Number:
				
				if (element.TryGetInt32(out int intVal))
				{
					destination.ValueInt32 = intVal;
					return;
				}
				
				if (element.TryGetInt64(out long longVal))
				{
					destination.ValueInt64 = longVal;
					return;
				}
				
				if (element.TryGetUInt64(out ulong ulongVal))
					{
						destination.ValueUint64 = ulongVal;
						return;
					}
				
				if (element.TryGetDouble(out double doubleVal))
				{
					destination.ValueDouble = doubleVal;
					return;
				}
				
				break;

			case JsonValueKind.True:
			case JsonValueKind.False:
				destination.ValueBool = element.GetBoolean();
				return;

			// GetString unescapes the text and drops the quotes that serialization added, so "abc"
			// comes back as abc.
			case JsonValueKind.String:
				destination.ValueString = element.GetString();
				return;

			// Any other kind, such as an object or an array, is stored as its text in ValueString.
			default:
				destination.ValueString = element.ToString();;
				break;
		}
	}

	/// <summary>
	/// Performs the same conversion as an after-map action, writing DefaultValue only when a case
	/// is set, so an unset value keeps the existing default.
	/// </summary>
	public void Process(Ixraren.Am.PropertyDescriptor source, PropertySchemeOutput destination, ResolutionContext context)
	{
		string? value = null;
		value = source.ValueCase switch
		{
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueString => JsonSerializer.Serialize(source.ValueString),
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueInt32 => JsonSerializer.Serialize(source.ValueInt32),
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueDouble => JsonSerializer.Serialize(source.ValueDouble),
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueBool => JsonSerializer.Serialize(source.ValueBool),
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueInt64 => JsonSerializer.Serialize(source.ValueInt64),
			Ixraren.Am.PropertyDescriptor.ValueOneofCase.ValueUint64 => JsonSerializer.Serialize(source.ValueUint64),
			_ => null
		};

		if (value != null)
		{
			destination.DefaultValue = value;
		}
	}

	/// <summary>
	/// Parses an entry's Value the same way as a scheme's default value, with the same number order
	/// and string handling.
	/// </summary>
	public void Process(EntryPropertyOutput source, Ixraren.Am.PropertyValueDescriptor destination, ResolutionContext context)
	{
		if (source.Value == null)
		{
			return;
		}

		var element = JsonSerializer.Deserialize<JsonElement>(source.Value);
    
		switch (element.ValueKind)
		{
			case JsonValueKind.Number:
				
				if (element.TryGetInt32(out int intVal))
				{
					destination.ValueInt32 = intVal;
					return;
				}
				
				if (element.TryGetInt64(out long longVal))
				{
					destination.ValueInt64 = longVal;
					return;
				}
				
				if (element.TryGetUInt64(out ulong ulongVal))
					{
						destination.ValueUint64 = ulongVal;
						return;
					}
				
				if (element.TryGetDouble(out double doubleVal))
				{
					destination.ValueDouble = doubleVal;
					return;
				}
				
				break;

			case JsonValueKind.True:
			case JsonValueKind.False:
				destination.ValueBool = element.GetBoolean();
				return;

			case JsonValueKind.String:
				destination.ValueString = element.GetString();
				return;

			default:
				destination.ValueString = element.ToString();
				break;
		}
	}

	/// <summary>
	/// Writes Value only when a case is set, so an existing Value is kept otherwise.
	/// </summary>
	public void Process(Ixraren.Am.PropertyValueDescriptor source, EntryPropertyOutput destination, ResolutionContext context)
	{
		string? value = null;
		value = source.ValueCase switch
		{
			Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueString => JsonSerializer.Serialize(source.ValueString),
			Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueInt32 => JsonSerializer.Serialize(source.ValueInt32),
			Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueDouble => JsonSerializer.Serialize(source.ValueDouble),
			Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueBool => JsonSerializer.Serialize(source.ValueBool),
			Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueInt64 => JsonSerializer.Serialize(source.ValueInt64),
			Ixraren.Am.PropertyValueDescriptor.ValueOneofCase.ValueUint64 => JsonSerializer.Serialize(source.ValueUint64),
			_ => null
		};

		if (value != null)
		{
			destination.Value = value;
		}
	}
}
