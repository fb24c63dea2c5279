/*
 * Reads, writes and links biometric records through one shared EF Core context. The readable class
 * builds its queries from the biometric set through GetQuery and ApplyFilter, and
 * BiometricsRepository wires it and the writeable class over the same context and mapper.
 * BiometricLevelRepository stages link rows between biometrics and access levels in the context's
 * change tracker. Nothing here calls SaveChanges, so staged rows persist only once the context is
 * saved.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements
{
    internal class BiometricsReadableRepository : ReadableRepository<BiometricOutput, BiometricFilterOptions,
        Biometric>
    {
        public BiometricsReadableRepository(AmContext context, IMapper mapper) : base(context, mapper)
        {
        }

        /// <summary>
        /// Only the Id of the passed model is used for the lookup; its other fields play no part.
        /// Returns null when no row matches.
        /// </summary>
        protected override async ValueTask<Biometric?> Get(Biometric model, CancellationToken token) =>
            await Set.GetQuery().FirstOrDefaultAsync(x => x.Id == model.Id, token);

        protected override async ValueTask<IReadOnlyCollection<Biometric>> Get(
            IReadOnlyCollection<Biometric> models, CancellationToken token)
        {
            // The captured id sequence is translated to an SQL IN list, and an empty models
            // collection yields an empty list.
            var ids = models.Select(x => x.Id);
            return await Set.GetQuery().Where(x => ids.Contains(x.Id)).ToListAsync(token);
        }

        protected override IQueryable<Biometric> ListQueryable(ListFilter<BiometricFilterOptions> filter,
            CancellationToken token) =>
            Set.GetQuery(filter.Filter).ApplyFilter(filter.Filter);

        /// <summary>
        /// Counts with the same filter as the list query, but without GetQuery and with tracking
        /// off, since no entities are returned.
        /// </summary>
        protected override async ValueTask<int> Count(BiometricFilterOptions filter, CancellationToken token)
            => await Set.AsNoTracking().ApplyFilter(filter).CountAsync(token);
    }

    internal class
        BiometricsWriteableRepository : WriteableRepository<BiometricOutput, Biometric>
    {
        public BiometricsWriteableRepository(AmContext context, IMapper mapper) : base(context, mapper)
        {
        }
    }

    internal class BiometricsRepository : Repository<BiometricOutput, BiometricFilterOptions,
        Biometric>, IBiometricRepository
    {
        /// <summary>
        /// Both halves get the same context, so reads and writes share one change tracker.
        /// </summary>
        public BiometricsRepository(AmContext context, IMapper mapper)
            : base(new BiometricsReadableRepository(context, mapper),
                new BiometricsWriteableRepository(context, mapper))
        {
        }
    }

    internal class BiometricLevelRepository : IBiometricLevelLinkRepository
    {
        private readonly AmContext _context;

        public BiometricLevelRepository(AmContext context, IMapper mapper)
        {
            _context = context;
        }

        /// <summary>
        /// Only entities already tracked by the context are searched, and the database is not
        /// queried. A pair tracked in any state other than Deleted is skipped, so linking twice in
        /// one unit of work adds no duplicate. A Deleted one is handed to Add again.
        /// </summary>
        public async ValueTask Link(CancellationToken token, BiometricLevelOutput[] models)
        {
            foreach (var model in models)
            {
                var entity = _context.BiometricLevels
                    .Local.FirstOrDefault(l =>
                        l.BiometricId == model.BiometricId && l.AccessLevelId == model.AccessLevelId);
                if (entity == null)
                    entity = new BiometricLevel
                    {
                        BiometricId = model.BiometricId,
                        AccessLevelId = model.AccessLevelId
                    };
                else if (_context.Entry(entity).State != EntityState.Deleted)
                    continue;

                _context.BiometricLevels.Add(entity);
            }
        }

        /// <summary>
        /// An untracked pair becomes a key-only stub. Remove attaches it and marks it Deleted, so
        /// the row goes on save without being loaded first.
        /// </summary>
        public async ValueTask Unlink(CancellationToken token, params BiometricLevelOutput[] models)
        {
            foreach (var model in models)
            {
                var entity = _context.BiometricLevels
                    .Local.FirstOrDefault(l =>
                        l.BiometricId == model.BiometricId && l.AccessLevelId == model.AccessLevelId);
                if (entity == null)
                    entity = new BiometricLevel
                    {
                        BiometricId = model.BiometricId,
                        AccessLevelId = model.AccessLevelId
                    };

                _context.BiometricLevels.Remove(entity);
            }
        }
    }
}
