/*
 * Gives access to an object's values, keyed by member name.
 */
namespace ixraren.data.am.module.repositories.interfaces;

interface IPropertyValues
{
    IDictionary<string, object?> Properties { get; }
}
