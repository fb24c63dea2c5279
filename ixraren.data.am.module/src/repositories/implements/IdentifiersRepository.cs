/*
 * Exposes identifiers through the composite Repository base, which pairs a readable part with a
 * writeable part.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

/// <summary>
///     Репозиторий идентификаторов
/// </summary>
internal class IdentifiersRepository : Repository<IdentifierOutput, IdentifierFilterOptions, Identifier>,
    IIdentifierRepository
{
    /// <summary>
    /// Both parts receive the same injected context and mapper instances.
    /// </summary>
    public IdentifiersRepository(AmContext context, IMapper mapper) : base(
        new IdentifiersReadableRepository(context, mapper), new IdentifiersWriteableRepository(context, mapper))
    {
    }
}
