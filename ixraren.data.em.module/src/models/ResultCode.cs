/*
 * Outcome codes, plus a result record that pairs a code with message texts.
 */
using System.Text.Json.Serialization;

namespace ixraren.data.em.module.models;

public enum ResultCode
{
    Success,
    NotFound,
    Duplicate,
    InternalError
}

public record struct Result(ResultCode Success, string Message = "", string ErrorMessage = "");
