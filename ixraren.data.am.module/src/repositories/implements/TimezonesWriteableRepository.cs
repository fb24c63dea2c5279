/*
 * Writes timezones through the generic WriteableRepository logic; no member is overridden here.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezonesWriteableRepository(AmContext context, IMapper mapper)
    : WriteableRepository<TimezoneOutput, Timezone>(context, mapper);
