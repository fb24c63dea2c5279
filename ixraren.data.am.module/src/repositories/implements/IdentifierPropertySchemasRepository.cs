/*
 * Combines generic property-schema reader and writer parts, both closed over
 * IdentifierPropertySchema, into one repository for identifier property schemas.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

internal class IdentifierPropertySchemasRepository : Repository<PropertySchemaOutput, PropertySchemaFilterOptions,
        IdentifierPropertySchema>,
    IIdentifierPropertySchemaRepository
{
    /// <summary>
    /// Both parts get the same context and mapper, so reads and writes go through one change
    /// tracker.
    /// </summary>
    public IdentifierPropertySchemasRepository(AmContext context, IMapper mapper) : base(
        new PropertySchemasReadableRepository<IdentifierPropertySchema>(context, mapper),
        new PropertySchemasWriteableRepository<IdentifierPropertySchema>(context, mapper))
    {
    }
}
