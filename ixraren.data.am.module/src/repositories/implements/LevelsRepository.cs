/*
 * Joins the access-level reader and writer into one repository over AccessLevel.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements;

internal class LevelsRepository : Repository<LevelOutput, LevelFilterOptions, AccessLevel>, ILevelRepository
{
    /// <summary>
    /// The reader and the writer share one context instance.
    /// </summary>
    public LevelsRepository(AmContext context, IMapper mapper) : base(new LevelsReadableRepository(context, mapper), new LevelsWriteableRepository(context, mapper))
    {
    }
}
