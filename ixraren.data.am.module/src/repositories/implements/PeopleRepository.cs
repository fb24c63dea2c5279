/*
 * Joins a person readable and a person writeable repository, built on the same AmContext and
 * mapper, behind IPersonRepository.
 */
#region

using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

#endregion

namespace ixraren.data.am.module.repositories.implements;

internal class PeopleRepository(AmContext context, IMapper mapper)
	: Repository<PersonOutput, PersonFilterOptions, Person>(new PeopleReadableRepository(context, mapper),
		new PeopleWriteableRepository(context, mapper)), IPersonRepository;
