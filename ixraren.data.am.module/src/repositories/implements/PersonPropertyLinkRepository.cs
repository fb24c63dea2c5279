/*
 * Writes person property values into AmContext. Link maps each model to a PersonProperty, fills a
 * missing schema id from the schema with the same PropertyId, and then updates the row found by
 * key or adds a new one. Unlink removes rows by EntryId and schema id, and nothing is saved here.
 */
#region

using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

#endregion

namespace ixraren.data.am.module.repositories.implements;

internal class PersonPropertyLinkRepository(AmContext context, IMapper mapper) : IPersonPropertyLinkRepository
{
	public async ValueTask Link(CancellationToken token, params EntryPropertyOutput[] models)
	{
		foreach (var model in models)
		{
			var innerModel = mapper.Map<PersonProperty>(model);
			if (innerModel.PropertySchemaId == Guid.Empty)
			{
				// The tracker is checked before the database so that a schema added but not yet
				// saved is found; if neither has it, the id stays Guid.Empty.
				var schema = context.PersonPropertySchemas.Local.FirstOrDefault(x => x.PropertyId == model.PropertyId);
				schema ??= await context.PersonPropertySchemas.AsNoTracking()
					.FirstOrDefaultAsync(x => x.PropertyId == model.PropertyId);
				if (schema is not null)
				{
					innerModel.PropertySchemaId = schema.Id;
				}
			}

			// The lookup runs with the key once any schema id is resolved above.
			var entity = await context.PersonProperties.FindAsync(new object[] { innerModel.EntryId, innerModel.PropertySchemaId }, token);
			if (entity is not null)
			{
				var entry = context.Entry(entity);
				// Copies the mapped values onto the found entity, so only properties whose values
				// differ are marked modified.
				entry.CurrentValues.SetValues(innerModel);
			}
			else
			{
				context.PersonProperties.Add(innerModel);
			}
		}
	}

	public async ValueTask Unlink(CancellationToken token, params EntryPropertyOutput[] models)
	{
		var items = models.Select(x =>
			{
				var item = context.PersonProperties.Local.FirstOrDefault(l =>
					l.EntryId == x.EntryId && l.PropertySchemaId == x.PropertySchemaId);
				item ??= mapper.Map<PersonProperty>(x);
				return item;
			}
		);
		context.PersonProperties.RemoveRange(items);
	}
}
