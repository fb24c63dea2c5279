/*
 * Builds the department property-schema repository by composing a readable and a writeable
 * property-schema repository. Both are typed to DepartmentPropertySchema and share one context and
 * mapper, and the base class serves reads and writes through them.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements
{
    internal class DepartmentPropertySchemasRepository :
        Repository<PropertySchemaOutput, PropertySchemaFilterOptions, DepartmentPropertySchema>,
        IDepartmentPropertySchemaRepository
    {
        public DepartmentPropertySchemasRepository(AmContext context, IMapper mapper) : base(
            new PropertySchemasReadableRepository<DepartmentPropertySchema>(context, mapper),
            new PropertySchemasWriteableRepository<DepartmentPropertySchema>(context, mapper)
        )
        { }
    }
}
