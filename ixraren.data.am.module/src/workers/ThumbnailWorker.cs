/*
 * Generates 350x350 JPEG thumbnails for photos that have no thumbnail or whose thumbnail is older
 * than the photo, as a Quartz job that never runs concurrently with itself. Each pass opens a
 * fresh context and picks up to ten such photos. It resizes them, stages new or updated thumbnail
 * rows, saves them, and then pushes the detected changes to the tracking repository. Passes repeat
 * with a three-second pause until no eligible photo remains.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.lib.draw.module.model;
using ixraren.lib.draw.module.service;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Quartz;

namespace ixraren.data.am.module.workers;

/// <summary>
/// One left-join row: a photo together with its thumbnail, or null when the photo has none.
/// </summary>
internal record struct PhotoWithThumbnail(Photo Photo, ThumbnailPhoto Thumbnail);

[DisallowConcurrentExecution]
internal class ThumbnailWorker : IJob
{
    private readonly IDbContextFactory<AmContext> _amContext;
    private readonly IImageConverter _converter;
    private readonly ILogger _logger;
    private readonly ITrackingRepository _tracking;


    public ThumbnailWorker(ILogger<ThumbnailWorker> logger,
        IDbContextFactory<AmContext> amContext,
        IImageConverter imageConverter,
        ITrackingRepository tracking)
    {
        _converter = imageConverter;
        _logger = logger;
        _amContext = amContext;
        _tracking = tracking;
    }

    internal static JobKey Key => new("ThumbnailWorker");

    public async Task Execute(IJobExecutionContext c)
    {
        // Identifies this run in the start and finish log lines.
        var guid = Guid.NewGuid();
        // Kept for the whole run so that photos whose resize threw are not picked again. It starts
        // empty on every execution.
        var failedIds = new List<Guid>();

        _logger.LogInformation("[{Key}] {guid} has started", Key, guid);

        while (true)
        {
            c.CancellationToken.ThrowIfCancellationRequested();

            // A new context for each batch stops tracked entities from piling up across batches.
            // It is disposed at the end of each pass.
            using var ctx = await _amContext.CreateDbContextAsync();

            var linq = from photo in ctx.Photos
                join thumbnail in ctx.Thumbnails on photo.Id equals thumbnail.PhotoId into thumbnails
                select new { Photo = photo, Thumbnails = thumbnails };
            // SelectMany over DefaultIfEmpty turns the group join into a left join, so photos
            // without any thumbnail still appear with a null Thumbnail.
            var photosWithThumbnails =
                linq.SelectMany(x => x.Thumbnails.DefaultIfEmpty(),
                    (x, thumbnail) => new PhotoWithThumbnail { Photo = x.Photo, Thumbnail = thumbnail });

            var photos = photosWithThumbnails.Where(x => (x.Thumbnail == null || x.Thumbnail.UpdatedAt < x.Photo.UpdatedAt)
                                               && !failedIds.Contains(x.Photo.Id))
                .Take(10)
                .ToList();

            // This is the normal exit: every remaining candidate is either up to date or listed in
            // failedIds.
            if (photos.Count == 0)
            {
                _logger.LogInformation("[{Key}] {guid}, job finished", Key, guid);
                break;
            }


            foreach (var (photo, thumbnailPhoto) in photos)
            {
                _logger.LogInformation("[{Key}] Processing photo into thumbnail {Id}", Key, photo.Id);
                byte[] result;
                try
                {
                    result = await _converter.Resize(photo.Blob, 350, 350, ImageFormatsResult.Jpg,
                        c.CancellationToken);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "[{Key}] Failed to process photo into thumbnail. Photo: {0}", Key, photo.Id);
                    // A failed photo is left out of the remaining batches of this run.
                    failedIds.Add(photo.Id);
                    continue;
                }

                // The thumbnail takes the photo's UpdatedAt, so the filter above no longer selects
                // this photo until the photo changes again.
                if (thumbnailPhoto == null)
                {
                    ctx.Update(new ThumbnailPhoto
                    {
                        Id = Guid.Empty,
                        Thumbnail = result,
                        PersonId = photo.PersonId,
                        PhotoId = photo.Id,
                        UpdatedAt = photo.UpdatedAt
                    });
                }
                else
                {
                    // The existing thumbnail came from the query, so the context already tracks it
                    // and these assignments are saved as an update.
                    thumbnailPhoto.Thumbnail = result;
                    thumbnailPhoto.UpdatedAt = photo.UpdatedAt;
                }
            }

            var changes = new List<Changes<object>>();
            // The diff is captured before saving and pushed only after SaveChangesAsync succeeds.
            // If the save throws, nothing is pushed.
            changes.AddRange(ctx.DetectChanges());
            var diff = changes.ToArray();


            await ctx.SaveChangesAsync(c.CancellationToken);
            await _tracking.Push(diff);
            await Task.Delay(TimeSpan.FromSeconds(3));
        }
    }
}
