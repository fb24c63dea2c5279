/*
 * Names three policies as string constants so callers share one spelling.
 */
namespace ixraren.boilerplate.common.module.consts;

public static class Policy
{
    public const string Write = "Write";
    public const string Read = "Read";
    public const string Forbidden = "Forbidden";
}
