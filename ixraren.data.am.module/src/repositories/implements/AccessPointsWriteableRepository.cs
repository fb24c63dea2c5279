/*
 * Supplies access point writes entirely from the generic WriteableRepository, typed for
 * AccessPointOutput and AccessPoint.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

internal class AccessPointsWriteableRepository(AmContext context, IMapper mapper) 
    : WriteableRepository<AccessPointOutput, AccessPoint>(context, mapper)
{
}
