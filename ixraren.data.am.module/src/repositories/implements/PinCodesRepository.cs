/*
 * Reads and writes PIN code rows through one repository whose read and write halves share the same
 * AmContext and mapper. Reads start from a no-tracking base query sorted by the options' group
 * sort. The list and the count then narrow it the same way: first by the group column filter, then
 * by PersonId when that is not Guid.Empty. The count goes straight to the filter and skips the
 * sort, so its total matches the list before paging.
 */
namespace ixraren.data.am.module.repositories.implements
{
    using ixraren.data.am.module.db;
    using ixraren.data.am.module.models;
    using ixraren.data.am.module.repositories.extensions;
    using ixraren.data.am.module.repositories.interfaces;

    using AutoMapper;

    using Microsoft.EntityFrameworkCore;

    using System.Linq;

    /// <summary>
    ///    Пин-коды (только для чтения)
    /// </summary>
    internal class PinCodesReadableRepository(AmContext context, IMapper mapper)
        : ReadableRepository<PinCodeOutput, PinCodeFilterOptions, PinCode>(context, mapper)
    {
        /// <inheritdoc />
        protected override async ValueTask<PinCode> Get(PinCode model, CancellationToken token)
        {
            // The lookup uses a fresh options object, so it compares only the Id and returns null
            // when no PIN code has it.
            return await Set.GetQuery()
                            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
        }

        /// <inheritdoc />
        protected override async ValueTask<IReadOnlyCollection<PinCode>> Get(
            IReadOnlyCollection<PinCode> models,
            CancellationToken token)
        {
            // This sequence is evaluated lazily inside the query, which EF Core turns into an IN
            // list over these Ids. Empty input gives an empty result, and duplicate Ids do not
            // duplicate rows.
            var ids = models.Select(x => x.Id);

            return await Set.GetQuery()
                            .Where(x => ids.Contains(x.Id))
                            .ToListAsync(token);
        }

        /// <inheritdoc />
        protected override IQueryable<PinCode> ListQueryable(
            ListFilter<PinCodeFilterOptions> filter,
            CancellationToken token)
        {
            // Filter and sort (SerialId last, for stable pages) come from the same options object.
            return Set.GetQuery(filter.Filter)
                      .ApplyFilter(filter.Filter);
        }

        /// <inheritdoc />
        protected override async ValueTask<int> Count(PinCodeFilterOptions filter, CancellationToken token)
        {
            // An options object whose PersonId is Guid.Empty counts the PIN codes of every person
            // that passes the group filter.
            return await Set.AsNoTracking()
                            .ApplyFilter(filter)
                            .CountAsync(cancellationToken: token);
        }
    }

    /// <summary>
    ///    Пин-коды (только для записи)
    /// </summary>
    internal class PinCodesWriteableRepository(AmContext context, IMapper mapper)
        : WriteableRepository<PinCodeOutput, PinCode>(context, mapper)
    {
    }

    /// <summary>
    ///    Пин-коды
    /// </summary>
    internal class PinCodesRepository(AmContext context, IMapper mapper)
        : Repository<PinCodeOutput, PinCodeFilterOptions, PinCode>(
            new PinCodesReadableRepository(context, mapper),
            new PinCodesWriteableRepository(context, mapper)), IPinCodeRepository
    {
    }
}
