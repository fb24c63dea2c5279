/*
 * Query helpers for photos: ApplyFilter narrows rows by the group filter and an optional person,
 * and GetQuery turns off tracking and applies the requested sort.
 */
#region

using System.Data;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.extensions;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

#endregion

namespace ixraren.data.am.module.repositories.implements;

using QES = QueryExtensions;

internal static class PhotoIQueryableExtensions
{
	public static IQueryable<Photo> ApplyFilter(this IQueryable<Photo> query,
		PhotoFilterOptions filter)
	{
		query = query.WhereByColumn(filter.GroupFilter);
		// Guid.Empty means no person was chosen, so photos of all people pass.
		if (filter.PersonId != Guid.Empty)
		{
			query = query.Where(x => x.PersonId == filter.PersonId);
		}

		return query;
	}

	public static IQueryable<Photo> GetQuery(this IQueryable<Photo> query)
	{
		// A new filter is used, so the sort is whatever its default GroupSort holds.
		var filter = new PhotoFilterOptions();
		return query.GetQuery(filter);
	}

	public static IQueryable<Photo> GetQuery(this IQueryable<Photo> query,
		PhotoFilterOptions filter)
	{
		query = query.AsNoTracking();
		query = query.SortByColumn(filter.GroupSort);
		return query;
	}
}
