/*
 * Person categories; Undefined is 0 and so is the enum's default.
 */
namespace ixraren.data.am.module.models;

public enum PersonType
{
    Undefined,
    Employee,
    Guest,
    Admin
}
