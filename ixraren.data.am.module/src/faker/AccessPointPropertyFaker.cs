/*
 * Adds no rules of its own, so every AccessPointProperty value comes from PropertyFaker.
 */
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.faker
{
    internal class AccessPointPropertyFaker : PropertyFaker<AccessPointProperty>
    {
    }
}
