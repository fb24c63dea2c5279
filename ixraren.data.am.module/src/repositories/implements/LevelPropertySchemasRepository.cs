/*
 * Assembles the composed repository for level property schemas from the generic schema readable
 * and writeable halves. Both halves are built over the same context and mapper.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

internal class LevelPropertySchemasRepository :
    Repository<
        PropertySchemaOutput,
        PropertySchemaFilterOptions,
        LevelPropertySchema>,
    ILevelPropertySchemaRepository
{
    public LevelPropertySchemasRepository(AmContext context, IMapper mapper)
        : base(new PropertySchemasReadableRepository<LevelPropertySchema>(context, mapper),
               new PropertySchemasWriteableRepository<LevelPropertySchema>(context, mapper))
    {
    }
}
