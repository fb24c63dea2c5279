/*
 * A keyed setting value with an optional source type and typed conversion via Get.
 */
namespace ixraren.boilerplate.common.module;

public interface ISetting
{
    string? SourceType { get; }
    string Key { get; }
    object? Value { get; }

    T? Get<T>();
}
