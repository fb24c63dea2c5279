/*
 * Assembles the access point repository from a reader and a writer built with the same context and
 * mapper, exposed through IAccessPointRepository.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

internal class AccessPointsRepository(AmContext context, IMapper mapper) 
    : Repository<AccessPointOutput, AccessPointFilterOptions, AccessPoint>(
        readableRepository: new AccessPointsReadableRepository(context, mapper),
        writeableRepository: new AccessPointsWriteableRepository(context, mapper)),
        IAccessPointRepository
{
}
