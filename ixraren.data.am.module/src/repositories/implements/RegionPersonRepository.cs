/*
 * Joins the region-person link reader and writer into one IRegionPersonRepository. Both are built
 * over the same context and mapper, and the writer gets this class's logger for its missing-region
 * warning.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using Microsoft.Extensions.Logging;
using ixraren.data.am.module.repositories.interfaces;

namespace ixraren.data.am.module.repositories.implements;

internal class RegionPersonRepository : Repository<RegionPersonLinkOutput, RegionPersonLinkFilterOptions, RegionPersonLink>,
    IRegionPersonRepository
{
    public RegionPersonRepository(AmContext context, IMapper mapper, ILogger<RegionPersonRepository> logger) : base(
        new RegionPersonLinksReadableRepository(context, mapper),
        new RegionPersonLinksWriteableRepository(context, mapper, logger))
    {
    }
}
