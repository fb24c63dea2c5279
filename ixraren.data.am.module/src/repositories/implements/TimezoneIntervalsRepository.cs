/*
 * Builds the timezone interval repository from a reader and a writer that share one context and
 * mapper, and exposes both through ITimezoneIntervalRepository.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using Microsoft.Extensions.Logging;
using ixraren.data.am.module.repositories.interfaces;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezoneIntervalsRepository : Repository<TimezoneIntervalOutput, TimezoneIntervalFilterOptions, TimezoneInterval>, ITimezoneIntervalRepository
{
    public TimezoneIntervalsRepository(AmContext context, IMapper mapper) : base(
        new TimezoneIntervalsReadableRepository(context, mapper),
        new TimezoneIntervalsWriteableRepository(context, mapper))
    {
    }
}
