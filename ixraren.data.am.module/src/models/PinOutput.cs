/*
 * A read-only value that carries one code string.
 */
namespace ixraren.data.am.module.models;

public readonly record struct PinOutput(string Code);
