/*
 * Writes thumbnail photos using only the generic WriteableRepository behaviour; it sets the entity
 * and output types and overrides nothing.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using AutoMapper;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.Extensions.Logging;

namespace ixraren.data.am.module.repositories.implements;

internal class ThumbnailWriteableRepository(AmContext context, IMapper mapper)
    : WriteableRepository<ThumbnailOutput, ThumbnailPhoto>(context, mapper);
