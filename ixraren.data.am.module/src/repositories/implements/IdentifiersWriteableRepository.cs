/*
 * Provides writes for Identifier entities, mapped from IdentifierOutput, entirely through the
 * generic writeable base and the given context and mapper.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements
{
    internal class IdentifiersWriteableRepository :
        WriteableRepository<IdentifierOutput, Identifier>
    {
        public IdentifiersWriteableRepository(AmContext context, IMapper mapper) : base(context, mapper)
        { }
    }
}
