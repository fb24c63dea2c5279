using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

/// <summary>
///     Репозиторий для работы с уровнями доступа
/// </summary>
internal class LevelsWriteableRepository : WriteableRepository<LevelOutput, AccessLevel>
{
    /// <summary>
    /// Writing uses the base behaviour without changes.
    /// </summary>
    public LevelsWriteableRepository(AmContext context, IMapper mapper) : base(context, mapper)
    {
    }
}
