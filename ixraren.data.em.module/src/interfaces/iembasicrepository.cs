/*
 * Repository contracts over struct models. IRepository offers batch create, update, delete and
 * lookup, plus a filtered stream of result batches. ITemplatesRepository fixes it to
 * TemplateOutput with TemplateFilterOptions and adds a list-item stream and a single-item lookup.
 */
using ixraren.data.em.module.models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ixraren.data.em.module.interfaces;

public interface IRepository<T, TFilter> where T: struct where TFilter: struct
{
	ValueTask<ListResult<T[]>> Get(
		 T[] model
		 , CancellationToken token 
	);
	
	/// <summary>
	/// The token comes first so the models can be a params array, which accepts one model or many.
	/// </summary>
	ValueTask<Result<T[]>> Create(
		 CancellationToken token 
		, params T[] models 
	);
	
	ValueTask<Result<T[]>> Delete(
		 CancellationToken token 
		, params T[] models 
	);
	
	ValueTask<Result<T[]>> Update(
		 CancellationToken token	
		, params T[] models 
	);
	
	IAsyncEnumerable<ListResult<T[]>> StreamData(
		 TFilter filter
		 , CancellationToken token 
	);
}

public interface ITemplatesRepository: IRepository<
	TemplateOutput, TemplateFilterOptions
>
{
	IAsyncEnumerable<ListResult<TemplateListItemOutput[]>> ListItems(
		 TemplateFilterOptions filter
		 , CancellationToken token 
	);
	
	ValueTask<Result<TemplateOutput>> GetSingle(
		TemplateFilter filter
		, CancellationToken token 
	);
}
