/*
 * Turns data-layer results into Option responses that carry a success flag and an HTTP-style
 * status code. Both MakeResponse overloads switch on the result's Success code: Success gives 200
 * with the supplied data, NotFound gives 404, Conflict gives 409, and any other code gives 500
 * with default data. MakeSingleResponse takes the first element of an array result, maps it with
 * AutoMapper, and passes it through the same switch.
 */
using ixraren.data.am.module.models;
using ixraren.interactions.am.module.models;

using AutoMapper;
using Grpc.Core;
namespace ixraren.interactions.am.module.extensions;

internal static class ResultExtensions
{
    public static Option<TResponseData> MakeResponse<TData, TResponseData>(this Result<TData> result, TResponseData data)
    {
        // The data argument is kept only in the Success branch, and both string fields are always
        // empty.
        return result.Success switch
        {
            ResultCode.Success => new Option<TResponseData>(true, 200, data, "", ""),
            ResultCode.NotFound => new Option<TResponseData>(false, 404, default(TResponseData), "", ""),
            ResultCode.Conflict => new Option<TResponseData>(false, 409, default(TResponseData), "", ""),
            _ => new Option<TResponseData>(false, 500, default(TResponseData), "", "")
        };
    }
    
    public static Option<TResponseData> MakeResponse<TData, TResponseData>(this ListResult<TData> result, TResponseData data)
    {
        return result.Success switch
        {
            ResultCode.Success => new Option<TResponseData>(true, 200, data, "", ""),
            ResultCode.NotFound => new Option<TResponseData>(false, 404, default(TResponseData), "", ""),
            ResultCode.Conflict => new Option<TResponseData>(false, 409, default(TResponseData), "", ""),
            _ => new Option<TResponseData>(false, 500, default(TResponseData), "", "")
        };
    }

    /// <summary>
    /// Same code mapping, with the first item of the result mapped into the response.
    /// </summary>
    public static Option<TResponseData> MakeSingleResponse<TData, TResponseData>(this Result<TData[]> result, IMapper mapper)
    {
        // A null or empty Value leaves first at default; the mapper is then skipped, so a
        // successful result still yields 200 with default data.
        var first = result.Value is { Length: > 0 } values ? values[0] : default;
        return result.MakeResponse(first == null ? default : mapper.Map<TResponseData>(first));
    }
}
