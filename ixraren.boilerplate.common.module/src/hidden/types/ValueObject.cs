/*
 * Setting entry that holds a key, a source type name and an untyped value; Get<T> returns the
 * value when it is a T and default otherwise.
 */
namespace ixraren.boilerplate.common.module.hidden.types;
using models;

public readonly record struct ValueObject : ISetting
{
    public string SourceType { get; init; }
    public string Key { get; init; }
    public object Value { get; init; }

    public T? Get<T>() => Value is T value ? value : default;
}
