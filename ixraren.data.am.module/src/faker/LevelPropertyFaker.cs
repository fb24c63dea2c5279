/*
 * Binds the generic PropertyFaker to LevelProperty without adding rules.
 */
using ixraren.data.am.module.models;
using Bogus;

namespace ixraren.data.am.module.faker;

internal class LevelPropertyFaker : PropertyFaker<LevelProperty>
{
}
