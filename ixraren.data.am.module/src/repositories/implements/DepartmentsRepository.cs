/*
 * Reads, writes and links departments through one shared EF Core context.
 * DepartmentsReadableRepository builds its queries from DepartmentQueryExtensions, and the
 * combined repository wires it and the writeable class over the same context and mapper. The two
 * link repositories stage department-to-access-level rows and department property values in the
 * change tracker. Nothing here calls SaveChanges, so each staged change persists only once the
 * context is saved.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements
{
    internal class DepartmentsReadableRepository : ReadableRepository<DepartmentOutput, DepartmentFilterOptions,
        Department>
    {
        public DepartmentsReadableRepository(AmContext context, IMapper mapper) : base(context, mapper)
        {
        }

        /// <summary>
        /// Uses the parameterless GetQuery, so single lookups load the default includes regardless
        /// of any list filter.
        /// </summary>
        protected override async ValueTask<Department?> Get(Department model, CancellationToken token) =>
            await DepartmentQueryExtensions.GetQuery(Set).FirstOrDefaultAsync(x => x.Id == model.Id, token);

        protected override async ValueTask<IReadOnlyCollection<Department>> Get(
            IReadOnlyCollection<Department> models, CancellationToken token)
        {
            // Ids are matched with an SQL IN list, and an empty models collection gives an empty
            // result.
            var ids = models.Select(x => x.Id);
            return await DepartmentQueryExtensions.GetQuery(Set).Where(x => ids.Contains(x.Id)).ToListAsync(token);
        }

        /// <summary>
        /// GetQuery adds sorting and includes, then ApplyFilter narrows the rows, so the list both
        /// filters and loads the related data the filter asks for.
        /// </summary>
        protected override IQueryable<Department> ListQueryable(ListFilter<DepartmentFilterOptions> filter,
            CancellationToken token) =>
            DepartmentQueryExtensions.ApplyFilter(DepartmentQueryExtensions.GetQuery(Set, filter.Filter), filter.Filter);

        /// <summary>
        /// Counts the rows the filter keeps but skips sorting and includes, which do not change the
        /// count.
        /// </summary>
        protected override async ValueTask<int> Count(DepartmentFilterOptions filter, CancellationToken token)
            => await DepartmentQueryExtensions.ApplyFilter(Set.AsNoTracking(), filter).CountAsync(token);
    }

    internal class
        DepartmentsWriteableRepository : WriteableRepository<DepartmentOutput, Department>
    {
        public DepartmentsWriteableRepository(AmContext context, IMapper mapper) : base(context, mapper)
        {
        }
    }

    internal class DepartmentsRepository : Repository<DepartmentOutput, DepartmentFilterOptions,
        Department>, IDepartmentRepository
    {
        /// <summary>
        /// Both halves share one context, so reads and writes go through the same change tracker.
        /// </summary>
        public DepartmentsRepository(AmContext context, IMapper mapper)
            : base(new DepartmentsReadableRepository(context, mapper),
                new DepartmentsWriteableRepository(context, mapper))
        {
        }
    }

    internal class DepartmentLevelLinkRepository : IDepartmentLevelLinkRepository
    {
        private readonly AmContext _context;

        public DepartmentLevelLinkRepository(AmContext context)
        {
            _context = context;
        }

        public async ValueTask Link(CancellationToken token, params DepartmentLevelOutput[] models)
        {
            // Reuses a pair already tracked by the context and otherwise creates a new link
            // entity. Only tracked entities are checked, not the database, and the lazy Select
            // runs as AddRange enumerates it.
            var modelEntities = models.Select(x =>
            {
                return _context.DepartmentLevel.Local.FirstOrDefault(l =>
                           l.DepartmentId == x.DepartmentId && l.AccessLevelId == x.AccessLevelId)
                       ?? new DepartmentLevel { DepartmentId = x.DepartmentId, AccessLevelId = x.AccessLevelId };
            });
            _context.DepartmentLevel.AddRange(modelEntities);
        }

        public async ValueTask Unlink(CancellationToken token, params DepartmentLevelOutput[] models)
        {
            // An untracked pair becomes a key-only stub that RemoveRange attaches and marks
            // Deleted, so the row is deleted on save without being loaded.
            var modelEntities = models.Select(x =>
            {
                return _context.DepartmentLevel.Local.FirstOrDefault(l =>
                           l.DepartmentId == x.DepartmentId && l.AccessLevelId == x.AccessLevelId)
                       ?? new DepartmentLevel { DepartmentId = x.DepartmentId, AccessLevelId = x.AccessLevelId };
            });
            _context.DepartmentLevel.RemoveRange(modelEntities);
        }
    }

    internal class DepartmentPropertyLinkRepository : IDepartmentPropertyLinkRepository
    {
        private readonly AmContext _context;
        private readonly IMapper _mapper;

        public DepartmentPropertyLinkRepository(AmContext context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }

        public async ValueTask Link(CancellationToken token, params EntryPropertyOutput[] models)
        {
            foreach (var model in models)
            {
                // The mapped entity carries the entry and property values. Its PropertySchemaId
                // may be empty when the caller names the property only by PropertyId.
                var innerModel = _mapper.Map<DepartmentProperty>(model);
                if (innerModel.PropertySchemaId == Guid.Empty)
                {
                    // The schema is sought first among tracked schemas, then in the database. If
                    // none matches, PropertySchemaId stays empty and the key lookup below runs
                    // with Guid.Empty.
                    var schema = _context.DepartmentPropertySchemas.Local.FirstOrDefault(x => x.PropertyId == model.PropertyId)
                                 ?? await _context.DepartmentPropertySchemas.AsNoTracking().FirstOrDefaultAsync(
                                     x => x.PropertyId == model.PropertyId, cancellationToken: default);
                    
                    if (schema != null)
                    {
                        innerModel.PropertySchemaId = schema.Id;
                    }
                }
                
                // The lookup uses the schema id once resolved, so a property named by its id finds
                // its existing row.
                var entity =
                    await _context.DepartmentProperties.FindAsync(
                        new object[] { innerModel.EntryId, innerModel.PropertySchemaId }, token);

                // An existing row keeps its tracked instance and takes the mapped values through
                // SetValues, which flags only the properties whose values differ. A row not found
                // is added as new.
                if (entity != null)
                {
                    _context.Entry(entity).CurrentValues.SetValues(innerModel);
                    continue;
                }

                _context.DepartmentProperties.Add(innerModel);
            }
        }

        public async ValueTask Unlink(CancellationToken token, params EntryPropertyOutput[] models)
        {
            // Matches on PropertySchemaId as given, and no lookup by PropertyId happens here as it
            // does in Link, so each model must carry its schema id. Untracked pairs become mapped
            // stubs that are deleted by key on save.
            var modelEntities = models.Select(x =>
            {
                return _context.DepartmentProperties.Local.FirstOrDefault(l =>
                           l.EntryId == x.EntryId && l.PropertySchemaId == x.PropertySchemaId)
                       ?? _mapper.Map<DepartmentProperty>(x);
            });
            _context.DepartmentProperties.RemoveRange(modelEntities);
        }
    }
}
