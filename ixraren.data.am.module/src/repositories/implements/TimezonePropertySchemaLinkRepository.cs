/*
 * Points the generic schema link repository at the timezone property and timezone property schema
 * sets. The constructor stores the context so that SchemaProperties and Properties return sets of
 * the same context the base was built with.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezonePropertySchemaLinkRepository
    : PropertySchemaLinkRepository<TimezonePropertySchema, TimezoneProperty>,
      ITimezonePropertySchemaLinkRepository
{
    private AmContext _Context;

    public TimezonePropertySchemaLinkRepository(AmContext context, IMapper mapper) : base(context, mapper)
    {
        _Context = context;
    }

    public override DbSet<TimezonePropertySchema> SchemaProperties => _Context.TimezonePropertySchemas;
    public override DbSet<TimezoneProperty> Properties => _Context.TimezoneProperties;
}
