/*
 * Fits the generic schema-link base to the department tables by handing it the department
 * property-schema set and the department property set from the context. The class adds only these
 * two set overrides, and the base receives the same context and mapper.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements
{
    internal class DepartmentPropertySchemaLinkRepository :
        PropertySchemaLinkRepository<DepartmentPropertySchema, DepartmentProperty>,
        IDepartmentPropertySchemaLinkRepository
    {
        /// <summary>
        /// Kept so the overrides below can read their sets from it.
        /// </summary>
        private AmContext _context;

        public DepartmentPropertySchemaLinkRepository(AmContext context, IMapper mapper) : base(context, mapper)
        {
            _context = context;
        }

        public override DbSet<DepartmentPropertySchema> SchemaProperties => _context.DepartmentPropertySchemas;

        public override DbSet<DepartmentProperty> Properties => _context.DepartmentProperties;
    }
}
