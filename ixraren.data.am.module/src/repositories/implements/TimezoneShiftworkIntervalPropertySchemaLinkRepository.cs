/*
 * Fits the generic property schema link repository to the timezone shiftwork interval tables by
 * pointing its two set accessors at the context's schema and property sets. The link behaviour
 * itself comes from the base class.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezoneShiftworkIntervalPropertySchemaLinkRepository(AmContext context, IMapper mapper)
    : PropertySchemaLinkRepository<TimezoneShiftworkIntervalPropertySchema, TimezoneShiftworkIntervalProperty>(context, mapper),
        ITimezoneShiftworkIntervalPropertySchemaLinkRepository
{
    public override DbSet<TimezoneShiftworkIntervalPropertySchema> SchemaProperties
        => context.TimezoneShiftworkIntervalPropertySchemas;

    public override DbSet<TimezoneShiftworkIntervalProperty> Properties
        => context.TimezoneShiftworkIntervalProperties;
}
