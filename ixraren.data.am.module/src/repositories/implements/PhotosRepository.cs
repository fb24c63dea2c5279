/*
 * Reads and writes photo rows through one repository that pairs a read half and a write half, both
 * built on the same AmContext and mapper. The read half looks up one photo or a batch of photos by
 * Id, builds the list query from the filter options, and counts the matching rows. Both the list
 * and the count narrow rows with the same options object, so the count agrees with the list before
 * paging. The count skips the default query step because ordering does not change the number of
 * rows.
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

    #region


    #endregion

    /// <summary>
    ///    Фотографии (только для чтения)
    /// </summary>
    internal class PhotosReadableRepository(AmContext context, IMapper mapper)
        : ReadableRepository<PhotoOutput, PhotoFilterOptions, Photo>(context, mapper)
    {
        /// <inheritdoc />
        protected override async ValueTask<Photo> Get(Photo model, CancellationToken token)
        {
            // Only the Id of the passed model is compared, and the result is null when no row has
            // that Id.
            return await Set.GetQuery()
                            .FirstOrDefaultAsync(x => x.Id == model.Id, token);
        }

        /// <inheritdoc />
        protected override async ValueTask<IReadOnlyCollection<Photo>> Get(
            IReadOnlyCollection<Photo> models,
            CancellationToken token)
        {
            // This sequence stays deferred until EF Core translates Contains into an IN list.
            // Empty input gives an empty list, and an Id passed twice still returns its row once.
            var ids = models.Select(x => x.Id);

            return await Set.GetQuery()
                            .Where(x => ids.Contains(x.Id))
                            .ToListAsync(token);
        }

        /// <inheritdoc />
        protected override IQueryable<Photo> ListQueryable(
            ListFilter<PhotoFilterOptions> filter,
            CancellationToken token)
        {
            return Set.GetQuery(filter.Filter)
                      .ApplyFilter(filter.Filter);
        }

        /// <inheritdoc />
        protected override async ValueTask<int> Count(PhotoFilterOptions filter, CancellationToken token)
        {
            // The query is built without tracking and goes straight to the filter, since only a
            // number comes back.
            return await Set.AsNoTracking()
                            .ApplyFilter(filter)
                            .CountAsync(cancellationToken: token);
        }
    }

    /// <summary>
    ///    Фотографии (только для записи)
    /// </summary>
    internal class PhotosWriteableRepository(AmContext context, IMapper mapper)
        : WriteableRepository<PhotoOutput, Photo>(context, mapper)
    {
    }

    /// <summary>
    ///    Фотографии
    /// </summary>
    internal class PhotosRepository(AmContext context, IMapper mapper)
        : Repository<PhotoOutput, PhotoFilterOptions, Photo>(
            new PhotosReadableRepository(context, mapper),
            new PhotosWriteableRepository(context, mapper)), IPhotoRepository
    {
    }
}
