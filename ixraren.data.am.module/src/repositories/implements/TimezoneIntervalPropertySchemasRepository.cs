/*
 * Assembles the full repository for timezone interval property schemas from a generic readable
 * part and a generic writeable part. Each constructor call creates both parts anew over the same
 * context and mapper, so reads and writes go through one context.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezoneIntervalPropertySchemasRepository
    : Repository<
        PropertySchemaOutput,
        PropertySchemaFilterOptions,
        TimezoneIntervalPropertySchema>, ITimezoneIntervalPropertySchemaRepository
{
    public TimezoneIntervalPropertySchemasRepository(
        AmContext context,
        IMapper mapper
    ) : base(new PropertySchemasReadableRepository<TimezoneIntervalPropertySchema>(context, mapper),
             new PropertySchemasWriteableRepository<TimezoneIntervalPropertySchema>(context, mapper)) { }
}
