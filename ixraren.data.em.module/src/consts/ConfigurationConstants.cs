/*
 * Holds the configurations table name and its column names as compile-time constants, so attribute
 * arguments can use them.
 */
namespace ixraren.data.em.module.consts;

internal static class ConfigurationConstants
{
    public const string TABLE_NAME = "configurations"
         , SERIAL_ID = "serial_id"
         , ID = "id"
         , LOGIN = "login"
         , DATA = "data"
         , NAME = "name"
         , TYPE = "type"
         , ACTIVE = "active"
         , CREATED_AT = "created_at"
         , UPDATED_AT = "updated_at";
}
