/*
 * Reads and writes vehicles by combining a readable repository and a base-only writeable
 * repository behind one vehicle repository interface. Every read starts from an untracked query
 * sorted by the filter's GroupSort. Listing and counting then narrow the rows by the column filter
 * and, when it is set, by the owning person. Lookups by Id use freshly constructed filter options,
 * so they sort by whatever GroupSort those defaults hold.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.base_implements;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal static class VehicleQueryExtensions
{
    public static IQueryable<Vehicle> ApplyFilter(this IQueryable<Vehicle> query, VehicleFilterOptions filter)
    {
        query = query.WhereByColumn(filter.GroupFilter);

        // Only a PersonId other than Guid.Empty adds a condition, which keeps just that person's
        // vehicles; otherwise every vehicle passing the column filter remains.
        if (filter.PersonId != Guid.Empty)
        {
            query = query.Where(x => x.PersonId == filter.PersonId);
        }

        return query;
    }

    public static IQueryable<Vehicle> GetQuery(this IQueryable<Vehicle> query)
    {
        var filter = new VehicleFilterOptions();
        return query.GetQuery(filter);
    }

    public static IQueryable<Vehicle> GetQuery(this IQueryable<Vehicle> query, VehicleFilterOptions filter)
    {
        query = query.AsNoTracking();
        query = query.SortByColumn(filter.GroupSort);

        return query;
    }
}

internal class VehiclesReadableRepository(AmContext context, IMapper mapper)
    : ReadableRepository<VehicleOutput, VehicleFilterOptions, Vehicle>(context, mapper)
{
    protected override async ValueTask<Vehicle?> Get(Vehicle model, CancellationToken token)
    {
        return await Set
            .GetQuery()
            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
    }

    protected override async ValueTask<IReadOnlyCollection<Vehicle>> Get(IReadOnlyCollection<Vehicle> models, CancellationToken token)
    {
        // Lookups keep only vehicles whose Id appears in the models, and the ids sequence is read
        // when ToListAsync translates the query.
        var ids = models.Select(x => x.Id);

        return await Set
            .GetQuery()
            .Where(x => ids.Contains(x.Id))
            .ToListAsync(token);
    }

    protected override IQueryable<Vehicle> ListQueryable(ListFilter<VehicleFilterOptions> filter, CancellationToken token)
    {
        return Set
            .GetQuery(filter.Filter)
            .ApplyFilter(filter.Filter);
    }

    protected override async ValueTask<int> Count(VehicleFilterOptions filter, CancellationToken token)
    {
        // Counting skips GetQuery and therefore the sort, applying only the filter conditions,
        // since those alone decide how many rows match.
        return await Set
            .AsNoTracking()
            .ApplyFilter(filter)
            .CountAsync(token);
    }
}

internal class VehiclesWriteableRepository(AmContext context, IMapper mapper)
    : WriteableRepository<VehicleOutput, Vehicle>(context, mapper);

internal class VehiclesRepository(AmContext context, IMapper mapper)
    : Repository<VehicleOutput, VehicleFilterOptions, Vehicle>(
        new VehiclesReadableRepository(context, mapper), new VehiclesWriteableRepository(context, mapper)),
      IVehicleRepository;
