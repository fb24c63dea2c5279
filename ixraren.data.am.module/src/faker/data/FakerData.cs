/*
 * Resolves paths to the faker's bundled data files under the application's base directory.
 */
namespace ixraren.data.am.module.faker.data;

internal static class FakerData
{
    #region " PATHS "

    public static string DATA_PATH => Path.Combine(AppContext.BaseDirectory, "data", "faker");

    public static string AVATAR_PATH => Path.Combine(DATA_PATH, "avatar.png");

    #endregion
}
