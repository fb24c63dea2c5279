/*
 * Carries a department id together with the people that belong to it.
 */
using ixraren.data.am.module.models;

namespace ixraren.data.am.module.repositories.implements
{
    public record DepartmentPeopleOutput
    {
        public Guid Id { get; init; }
        public PersonOutput[] People { get; init; }
    }
}
