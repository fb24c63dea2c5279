/*
 * Carries department and person id arrays together as one value-type record.
 */
using System;

namespace ixraren.data.am.module.reports.models
{
    public record struct BaseFilter(Guid[] Departments, Guid[] People);
}
