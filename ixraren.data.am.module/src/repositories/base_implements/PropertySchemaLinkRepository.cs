/*
 * Maps each entry-property model to a stored link row and adds or updates that row, first adding
 * the referenced property schema when the model carries no schema Id and none is found by
 * PropertyId. Unlink maps the models back to rows and marks them for removal. Subclasses supply
 * the two DbSets all of this goes through. Neither method saves; both only stage changes in the
 * shared context.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;

using AutoMapper;

using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;

namespace ixraren.data.am.module.repositories.base_implements;

internal abstract class PropertySchemaLinkRepository<TSchema, TProperty>: ILinkRepository<EntryPropertySchemaOutput>
where TSchema : PropertySchema
where TProperty: EntryProperty
{
    private readonly AmContext context;
    private readonly IMapper mapper;
    public abstract DbSet<TSchema> SchemaProperties { get; }
    public abstract DbSet<TProperty> Properties { get; }

    protected PropertySchemaLinkRepository(AmContext context, IMapper mapper)
    {
        this.context = context;
        this.mapper = mapper;
    }

    public async ValueTask Link(CancellationToken token, params EntryPropertySchemaOutput[] models)
    {
        
        foreach (var model in models)
        {
            var innerModel = mapper.Map<TProperty>(model);
            if (innerModel.PropertySchemaId == Guid.Empty)
            {
                // Tracked schemas are checked before the database, so two models in one call that
                // name the same PropertyId share one new schema instead of adding it twice.
                var local = SchemaProperties.Local.FirstOrDefault(x => x.PropertyId == model.PropertySchemaOutput.PropertyId);
                local ??= await SchemaProperties.AsNoTracking()
                    .FirstOrDefaultAsync(x => x.PropertyId == model.PropertySchemaOutput.PropertyId);

                if (local is not null)
                {
                    innerModel.PropertySchemaId = local.Id;
                }
                else
                {
                    // No schema exists yet, so one is built from the model and added; its Id is
                    // read from the tracked entry right after Add so the link row points at it.
                    var propertySchema = mapper.Map<TSchema>(model.PropertySchemaOutput);
                    var cursor = context.Add(propertySchema);
                    innerModel.PropertySchemaId = cursor.Entity.Id;
                }
            }

            // The link row's key is the pair (EntryId, PropertySchemaId), in that order; FindAsync
            // checks tracked rows before querying.
            var existing = await Properties.FindAsync(new object[] { innerModel.EntryId, innerModel.PropertySchemaId }, token);
            if (existing is not null)
            {
                // A row with that key is overwritten with the mapped values rather than added
                // twice.
                context.Entry(existing).CurrentValues.SetValues(innerModel);
            }
            else
            {
                Properties.Add(innerModel);
            }
        }
    }

    public async ValueTask Unlink(CancellationToken token, params EntryPropertySchemaOutput[] models)
    {
        var innerModels = models.Select(x =>
        {
            // A row the context already tracks with the same key is reused, because attaching a
            // second instance with that key would conflict; otherwise a freshly mapped row is
            // removed.
            var local = Properties.Local.FirstOrDefault(l => l.EntryId == x.EntryId && l.PropertySchemaId == x.PropertySchemaOutput.Id);
            local ??= mapper.Map<TProperty>(x);
            return local;
        });
        Properties.RemoveRange(innerModels);
    }
}
