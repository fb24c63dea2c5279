/*
 * Stages links between identifiers and access levels in the EF Core change tracker without
 * querying the database. Link and Unlink each reuse an instance with the same id pair already
 * tracked in Local, else build one holding only the two ids. Nothing is written until the shared
 * context saves.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements;

internal class IdentifierLevelRepository : IIdentifierLevelLinkRepository
{
    private readonly AmContext _context;

    public IdentifierLevelRepository(AmContext context)
    {
        _context = context;
    }

    public async ValueTask Link(CancellationToken token, IdentifierLevelOutput[] models)
    {
        foreach (var model in models)
        {
            // Reusing the tracked instance avoids a second instance with the same key, which the
            // change tracker would reject.
            var entity = _context.IdentifierLevel.Local.FirstOrDefault(l => l.IdentifierId == model.IdentifierId && l.AccessLevelId == model.AccessLevelId) ??
                         new IdentifierLevel {IdentifierId = model.IdentifierId, AccessLevelId = model.AccessLevelId};
            _context.IdentifierLevel.Add(entity);
        }
    }

    public async ValueTask Unlink(CancellationToken token, params IdentifierLevelOutput[] models)
    {
        foreach (var model in models)
        {
            // Remove attaches a key-only instance and marks it deleted, so the row need not be
            // loaded first.
            var entity = _context.IdentifierLevel.Local.FirstOrDefault(l => l.IdentifierId == model.IdentifierId && l.AccessLevelId == model.AccessLevelId) ??
                         new IdentifierLevel {IdentifierId = model.IdentifierId, AccessLevelId = model.AccessLevelId};
            _context.IdentifierLevel.Remove(entity);
        }
    }
}
