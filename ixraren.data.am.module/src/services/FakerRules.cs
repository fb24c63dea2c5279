namespace ixraren.data.am.module.services;

/// <summary>
/// Rule names shared across all faker calls.
/// </summary>
public static class FakerRules
{
    /// <summary>
    /// Name of the default rule set.
    /// </summary>
    public const string DEFAULT = "default";
    /// <summary>
    /// Fill related navigations recursively.
    /// </summary>
    public const string RECURSIVE_NAVIGATIONS = "*";

    /// <summary>
    /// Все вложенные связи включаются в плоский список.
    /// </summary>
    /// <remarks>
    /// Фейковые данные: 1:N:<b>M</b> - where M - unlimited <br/>
    /// Плоская структура данных: <br/>
    /// <c>[Model1, Model2, Model3, ... ModelM]</c>
    /// </remarks>
    public const string FLATTEN_NAVIGATIONS = "+";
}
