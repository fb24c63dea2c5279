/*
 * Wraps a JwtPayload and exposes standard claims plus custom login, session, role-id and role-name
 * claims as typed values. Missing or unexpected claims give empty results instead of throwing.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace ixraren.boilerplate.common.module.hidden;

public readonly record struct NgpJwtPayload(JwtPayload Payload)
{
	/// <summary>
	/// Array claims can arrive as a JsonElement array or a string[]. Any other form, including a
	/// single plain string such as one role, yields an empty collection.
	/// </summary>
	internal static IReadOnlyCollection<string> GetStringValues(object value)
	{
		if (value is JsonElement { ValueKind: JsonValueKind.Array } el)
		{
			return el.EnumerateArray().Select(x => x.ToString()).ToList();
		}
		else if (value is string[] arr)
		{
			return arr;
		}
		else
		{
			return [];
		}
		
	}

	public JwtPayload Payload { get; init; } = Payload;

	public IReadOnlyCollection<string> Audience => Payload.Aud.AsReadOnly();

	public DateTime IssuedAt => Payload.IssuedAt;

	public string Issuer => Payload.Iss;	

	public string Subject => Payload.Sub;

	/// <summary>
	/// These two are evaluated once when the struct is created; a claim that is not a string gives
	/// "".
	/// </summary>
	public readonly string Login = Payload.TryGetValue("lgn", out var tmp) && tmp is string res ? res : "";
	public readonly string SessionId = Payload.TryGetValue("sid", out var tmp) && tmp is string res ? res : "";

	public IReadOnlyCollection<string> RoleIds
	{
		get
		{
			if (!Payload.TryGetValue("rls", out var value))
			{
				return [];
			}
			
			return GetStringValues(value);
		}
	}

	public IReadOnlyCollection<string> RolesNames 
	{
		get
		{
			if (!Payload.TryGetValue("roles_names", out var value))
			{
				return [];
			}
			
			return GetStringValues(value);
		}
	}

	/// <summary>
	/// With no exp claim, the expiry is five minutes after issue. Otherwise exp is read as Unix
	/// seconds, so exp = 60 gives the epoch plus one minute, as a UTC-based DateTime.
	/// </summary>
	public DateTime ExpiredAt
	{
		get 
		{
			if (!Payload.Expiration.HasValue)
			{
				return Payload.IssuedAt.AddMinutes(5);
			}

			return DateTimeOffset.FromUnixTimeSeconds(Payload.Expiration.Value).DateTime;
		}
	}
}
