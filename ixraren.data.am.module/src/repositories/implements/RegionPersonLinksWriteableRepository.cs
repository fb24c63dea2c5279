/*
 * Stages an insert or update of a person's region link on the shared context, and nothing is saved
 * here. The existing row is looked up by PersonId, not by Id.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.implements;

internal class RegionPersonLinksWriteableRepository(AmContext context, IMapper mapper, ILogger logger)
    : WriteableRepository<RegionPersonLinkOutput, RegionPersonLink>(context, mapper)
{
    protected override async ValueTask Update(RegionPersonLink model, CancellationToken token)
    {
        // If the target region is absent, the method logs a warning and returns, so no row is
        // inserted or changed.
        if (!await context.Regions.AsNoTracking().AnyAsync(x => x.Id == model.RegionId, token))
        {
            logger.LogWarning("Regions is not existed in database regionId: {m.RegionId}", model.RegionId);
            return;
        }

        // This query is tracked, so the assignments below are recorded as changes to the found
        // row.
        var current = await context.RegionPersonLinks.FirstOrDefaultAsync(r => r.PersonId == model.PersonId);

        if (current != null)
        {
            var entry = context.Entry(current);
            entry.State = EntityState.Modified;

            current.RegionId = model.RegionId;
            current.PassageTime = model.PassageTime;
            current.AccessPointId = model.AccessPointId;

            // An empty GUID means the column is left out of the UPDATE, even though a value was
            // copied above.
            if (model.PersonId == Guid.Empty)
                entry.Property(x => x.PersonId).IsModified = false;
            
            if (model.RegionId == Guid.Empty)
                entry.Property(x => x.RegionId).IsModified = false;
        }
        else
        {
            // When no link exists for this person, a mapped copy of the model is added as a new
            // row.
            var m = mapper.Map<RegionPersonLink>(model);
            context.RegionPersonLinks.Add(m);
        }
    }
}
