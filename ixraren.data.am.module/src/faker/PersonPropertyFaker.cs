/*
 * Inherits everything from PropertyFaker<PersonProperty> and adds no rules of its own.
 */
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.faker;

internal class PersonPropertyFaker : PropertyFaker<PersonProperty>
{
}
