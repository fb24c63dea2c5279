/*
 * Pairs a department id with a UseRecurse flag in one value-type record.
 */
using System;

namespace ixraren.data.am.module.reports.models
{
    public record struct DepartmentConstraint(Guid DepartmentId, bool UseRecurse);
}
