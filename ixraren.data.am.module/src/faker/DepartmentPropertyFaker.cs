/*
 * Binds the generic PropertyFaker to DepartmentProperty without adding rules.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

internal class DepartmentPropertyFaker : PropertyFaker<DepartmentProperty>
{
}
