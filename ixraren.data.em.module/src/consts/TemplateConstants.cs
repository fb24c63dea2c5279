/*
 * Holds the table and column names for templates; Template reads them in its Table and Column
 * attributes.
 */
namespace ixraren.data.em.module.consts;

internal static class TemplateConstants
{
    public const string TABLE_NAME = "templates"
         , SERIAL_ID = "serial_id"
         , ID = "id"
         , LOGIN = "login"
         , NAME = "name"
         , JSON = "json"
         , CREATED_AT = "created_at"
         , UPDATED_AT = "updated_at";
}
