/*
 * Value-type envelopes pairing a ResultCode with an optional payload and message texts; list
 * results add a page offset, size and count, and change responses pair requested and actual sizes
 * with their changes.
 */
namespace ixraren.data.am.module.models;

/// <summary>
/// Both message texts default to empty strings, so callers may pass only the code and value.
/// </summary>
public record struct Result<T>(ResultCode Success, T? Value, string Message = "", string ErrorMessage = "");

public record struct ResponseToken(int PageOffset, int PageSize, int Count);

public record struct ListResult<T>(ResultCode Success,
                                   T? Value,
                                   ResponseToken ResponseToken,
                                   string Message = "",
                                   string ErrorMessage = "");

public record struct Result(ResultCode Success, string Message = "", string ErrorMessage = "");

public record struct ResponseChangeToken(int RequestedSize, int ActualSize);

public record struct ChangesResponse(ResponseChangeToken ResponseToken, ICollection<ChangesWrapper> Changes);
