/*
 * Sets or clears PersonId on identifier rows without loading them: a tracked identifier is changed
 * in place, and an untracked one is attached as a stub holding only Id and PersonId. Nothing is
 * saved here; the changes wait in AmContext for a later save.
 */
#region

using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.EntityFrameworkCore;

#endregion

namespace ixraren.data.am.module.repositories.implements;

internal class PersonIdentifierLinkRepository(AmContext context) : IPersonIdentifierLinkRepository
{
	public async ValueTask Link(CancellationToken token, PersonIdentifierOutput[] models)
	{
		foreach (var model in models)
		{
			var item = context.Identifiers.Local
				.FirstOrDefault(l => l.Id == model.IdentifierId);
			if (item is not null)
			{
				var entry = context.Entry(item);
				item.PersonId = model.PersonId;
				// Change detection may not have run yet, so an Unchanged entry is flagged here to
				// make sure PersonId is written on save.
				if (entry.State is EntityState.Unchanged)
				{
					entry.Property(x => x.PersonId).IsModified = true;
				}
			}
			else
			{
				item = new Identifier
				{
					Id = model.IdentifierId,
					PersonId = model.PersonId
				};
				// Attach leaves the stub Unchanged, so flagging PersonId makes the save update
				// just that column of the row with this Id.
				context.Identifiers.Attach(item)
					.Property(x => x.PersonId).IsModified = true;
			}
		}
	}

	public async ValueTask Unlink(CancellationToken token, params PersonIdentifierOutput[] models)
	{
		foreach (var model in models)
		{
			var item = context.Identifiers.Local
				.FirstOrDefault(l => l.Id == model.IdentifierId);
			if (item is not null)
			{
				var entry = context.Entry(item);
				item.PersonId = null;
				if (entry.State is EntityState.Unchanged)
				{
					entry.Property(x => x.PersonId).IsModified = true;
				}
			}
			else
			{
				item = new Identifier
				{
					Id = model.IdentifierId,
					PersonId = null
				};
				context.Identifiers.Attach(item)
					.Property(x => x.PersonId).IsModified = true;
			}
		}
	}
}
