/*
 * Lists the entry kinds a property scheme applies to, stored as ints.
 */
namespace ixraren.data.am.module.models;

public enum PropertyEntryTypes
{
    None = 0,
    Level = 1,
    Timezone = 2,
    AccessPoint = 3,
    Vehicle = 4,
    Person = 5,
    Department = 6
}
