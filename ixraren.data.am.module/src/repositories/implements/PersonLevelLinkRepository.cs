/*
 * Adds and removes person-to-access-level rows keyed by the PersonId and AccessLevelId pair. The
 * local tracker is searched first so the same pair is not tracked twice, and nothing is saved
 * here.
 */
#region

using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.EntityFrameworkCore;

#endregion

namespace ixraren.data.am.module.repositories.implements;

internal class PersonLevelLinkRepository(AmContext context) : IPersonLevelLinkRepository
{
	public async ValueTask Link(CancellationToken token, PersonLevelOutput[] models)
	{
		foreach (var model in models)
		{
			var item = context.PersonLevel.Local
				.FirstOrDefault(l => l.PersonId == model.PersonId && l.AccessLevelId == model.AccessLevelId);
			if (item is null)
			{
				item = new PersonLevel
				{
					PersonId = model.PersonId,
					AccessLevelId = model.AccessLevelId
				};
			}
			// A tracked link is added again only when it was removed; one already kept stays as it is.
			else if (context.Entry(item).State != EntityState.Deleted)
				continue;

			context.PersonLevel.Add(item);
		}
	}

	public async ValueTask Unlink(CancellationToken token, params PersonLevelOutput[] models)
	{
		foreach (var model in models)
		{
			var item = context.PersonLevel.Local
				.FirstOrDefault(l => l.PersonId == model.PersonId && l.AccessLevelId == model.AccessLevelId);
			if (item is null)
			{
				// An untracked pair gets a new stub so Remove can mark it Deleted, and the save
				// then deletes the row with that key pair.
				item = new PersonLevel
				{
					PersonId = model.PersonId,
					AccessLevelId = model.AccessLevelId
				};
			}

			context.PersonLevel.Remove(item);
		}
	}
}
