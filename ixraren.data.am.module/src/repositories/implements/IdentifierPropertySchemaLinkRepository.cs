using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

/// <summary>
///     Link repository of identifier to property schema
/// </summary>
internal class IdentifierPropertySchemaLinkRepository :
    PropertySchemaLinkRepository<IdentifierPropertySchema, IdentifierProperty>,
    IIdentifierPropertySchemaLinkRepository
{
    private readonly AmContext _context;

    public IdentifierPropertySchemaLinkRepository(AmContext context, IMapper mapper) : base(context, mapper)
    {
        _context = context;
    }

    /// <summary>
    /// The base link logic works on these two sets.
    /// </summary>
    public override DbSet<IdentifierPropertySchema> SchemaProperties => _context.IdentifierPropertySchemas;
    public override DbSet<IdentifierProperty> Properties => _context.IdentifierProperties;
}
