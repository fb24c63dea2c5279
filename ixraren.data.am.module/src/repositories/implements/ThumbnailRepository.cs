/*
 * Pairs the thumbnail reader and writer over one context and mapper and exposes them through
 * IThumbnailRepository via the generic Repository base. Neither part takes a logger.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using Microsoft.Extensions.Logging;
using ixraren.data.am.module.repositories.interfaces;

namespace ixraren.data.am.module.repositories.implements;

internal class ThumbnailRepository : Repository<ThumbnailOutput, ThumbnailFilterOptions, ThumbnailPhoto>, IThumbnailRepository
{
    public ThumbnailRepository(AmContext context, IMapper mapper) : base(
        new ThumbnailReadableRepository(context, mapper),
        new ThumbnailWriteableRepository(context, mapper))
    {
    }
}
