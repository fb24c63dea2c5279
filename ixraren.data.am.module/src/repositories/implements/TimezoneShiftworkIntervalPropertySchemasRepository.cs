/*
 * Serves timezone shiftwork interval property schemas by handing a generic property schema reader
 * and writer, both built on the same context and mapper, to the combined repository base, which
 * exposes them as one repository.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.data.am.module.models;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

internal class TimezoneShiftworkIntervalPropertySchemasRepository(AmContext context, IMapper mapper)
    : Repository<PropertySchemaOutput, PropertySchemaFilterOptions, TimezoneShiftworkIntervalPropertySchema>(
        new PropertySchemasReadableRepository<TimezoneShiftworkIntervalPropertySchema>(context, mapper),
        new PropertySchemasWriteableRepository<TimezoneShiftworkIntervalPropertySchema>(context, mapper)), ITimezoneShiftworkIntervalPropertySchemaRepository;
