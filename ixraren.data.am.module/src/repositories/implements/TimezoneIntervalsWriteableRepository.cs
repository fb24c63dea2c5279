/*
 * Writes timezone intervals with the generic WriteableRepository behaviour unchanged; the class
 * only fixes the entity and output types.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezoneIntervalsWriteableRepository(AmContext context, IMapper mapper)
    : WriteableRepository<TimezoneIntervalOutput, TimezoneInterval>(context, mapper);
