/*
 * Points the generic schema-link repository at the level-specific tables. It supplies the level
 * schema set and the level property set, both from the same AmContext that is handed to the base.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal class LevelPropertySchemaLinkRepository
    : PropertySchemaLinkRepository<LevelPropertySchema, LevelProperty>,
    ILevelPropertySchemaLinkRepository
{
    /// <summary>
    /// Kept so the two overrides below can resolve their sets from this context each time they are
    /// read.
    /// </summary>
    private AmContext context;

    public LevelPropertySchemaLinkRepository(AmContext context, IMapper mapper) : base(context, mapper)
    {
        this.context = context;
    }

    public override DbSet<LevelPropertySchema> SchemaProperties => context.LevelPropertySchemas;
    public override DbSet<LevelProperty> Properties => context.LevelProperties;
}
