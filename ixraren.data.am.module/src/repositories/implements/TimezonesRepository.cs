/*
 * Assembles the timezone repository from its reader and writer, which share the context and mapper
 * passed in, and exposes them through ITimezoneRepository.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using Microsoft.Extensions.Logging;
using ixraren.data.am.module.repositories.interfaces;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezonesRepository : Repository<TimezoneOutput, TimezoneFilterOptions, Timezone>, ITimezoneRepository
{
    public TimezonesRepository(AmContext context, IMapper mapper) : base(
        new TimezonesReadableRepository(context, mapper),
        new TimezonesWriteableRepository(context, mapper))
    {
    }
}
