/*
 * Binds the generic property schema link repository to the access point tables: the base class
 * gets its two sets through these overrides, here the context's AccessPointPropertySchemas and
 * AccessPointProperties.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal class AccessPointPropertySchemaLinkRepository(AmContext context, IMapper mapper)
    : PropertySchemaLinkRepository<AccessPointPropertySchema, AccessPointProperty>(context, mapper), IAccessPointPropertySchemaLinkRepository
{
    public override DbSet<AccessPointPropertySchema> SchemaProperties => context.AccessPointPropertySchemas;
    public override DbSet<AccessPointProperty> Properties => context.AccessPointProperties;
}
