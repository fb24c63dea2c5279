/*
 * Person writes use the generic WriteableRepository unchanged; only the output and entity types
 * are fixed here.
 */
#region

using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.models;
using ixraren.data.am.module.db;
using AutoMapper;

#endregion

namespace ixraren.data.am.module.repositories.implements;

internal class PeopleWriteableRepository(AmContext context, IMapper mapper) : WriteableRepository<PersonOutput, Person>(context, mapper);
