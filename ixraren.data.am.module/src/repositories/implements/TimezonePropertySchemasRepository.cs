/*
 * Combines a readable and a writeable generic schema repository for timezone property schemas into
 * one repository; each instance creates its own pair of parts, and both share the injected context
 * and mapper.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezonePropertySchemasRepository
    : Repository<
        PropertySchemaOutput,
        PropertySchemaFilterOptions,
        TimezonePropertySchema>, ITimezonePropertySchemaRepository
{
    public TimezonePropertySchemasRepository(
        AmContext context,
        IMapper mapper
    ) : base(new PropertySchemasReadableRepository<TimezonePropertySchema>(context, mapper),
             new PropertySchemasWriteableRepository<TimezonePropertySchema>(context, mapper)) { }
}
