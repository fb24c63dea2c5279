/*
 * Binds PropertyFaker to TimezoneProperty without adding rules of its own.
 */
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.faker
{
    internal class TimezonePropertyFaker : PropertyFaker<TimezoneProperty>
    {
        public TimezonePropertyFaker() : base()
        {
        }
    }
}
