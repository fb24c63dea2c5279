/*
 * Binds the generic schema link repository to the timezone interval tables of AmContext. The
 * context is kept in _Context alongside the one handed to the base, so both overridden DbSet
 * properties resolve against that same context on every access.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezoneIntervalPropertySchemaLinkRepository
    : PropertySchemaLinkRepository<TimezoneIntervalPropertySchema, TimezoneIntervalProperty>,
      ITimezoneIntervalPropertySchemaLinkRepository
{
    private AmContext _Context;

    public TimezoneIntervalPropertySchemaLinkRepository(AmContext context, IMapper mapper) : base(context, mapper)
    {
        _Context = context;
    }

    public override DbSet<TimezoneIntervalPropertySchema> SchemaProperties => _Context.TimezoneIntervalPropertySchemas;
    public override DbSet<TimezoneIntervalProperty> Properties => _Context.TimezoneIntervalProperties;
}
