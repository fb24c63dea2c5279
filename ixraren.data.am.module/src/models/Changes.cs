/*
 * Pairs a value before and after a change; equality compares both parts.
 */
namespace ixraren.data.am.module.models;
public record struct Changes<T>(T OldOne, T NewOne);
