/*
 * Specialises the generic schema link repository for people by pointing SchemaProperties and
 * Properties at the person schema and person property sets of AmContext.
 */
#region

using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

#endregion

namespace ixraren.data.am.module.repositories.implements;

internal class PersonPropertySchemaLinkRepository(AmContext context, IMapper mapper) : PropertySchemaLinkRepository<PersonPropertySchema, PersonProperty>(context, mapper), IPersonPropertySchemaLinkRepository
{
    public override DbSet<PersonPropertySchema> SchemaProperties => context.PersonPropertySchemas;
    public override DbSet<PersonProperty> Properties => context.PersonProperties;
}
