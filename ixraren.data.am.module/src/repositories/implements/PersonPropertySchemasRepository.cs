/*
 * Builds the person property schema repository from the generic schema readable and writeable
 * repositories for PersonPropertySchema, sharing one AmContext and mapper, behind
 * IPersonPropertySchemaRepository.
 */
#region

using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

#endregion

namespace ixraren.data.am.module.repositories.implements;

internal class PersonPropertySchemasRepository(AmContext context, IMapper mapper)
	: Repository<PropertySchemaOutput, PropertySchemaFilterOptions, PersonPropertySchema>(
		new PropertySchemasReadableRepository<PersonPropertySchema>(context, mapper),
		new PropertySchemasWriteableRepository<PersonPropertySchema>(context, mapper)), IPersonPropertySchemaRepository;
