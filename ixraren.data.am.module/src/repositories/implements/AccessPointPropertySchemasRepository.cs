/*
 * Assembles the access point property schema repository from a generic schema reader and writer,
 * both built for AccessPointPropertySchema over the same context and mapper, and exposes them
 * through IAccessPointPropertySchemaRepository.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

internal class AccessPointPropertySchemasRepository(AmContext context, IMapper mapper)
    : Repository<PropertySchemaOutput, PropertySchemaFilterOptions, AccessPointPropertySchema>(
        readableRepository: new PropertySchemasReadableRepository<AccessPointPropertySchema>(context, mapper), 
        writeableRepository: new PropertySchemasWriteableRepository<AccessPointPropertySchema>(context, mapper))
        , IAccessPointPropertySchemaRepository
{
}
