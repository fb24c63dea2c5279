/*
 * Saves a property schema as an upsert: it looks for an existing schema whose Id or PropertyId
 * matches, first among tracked entities and then in the database, and copies the model onto it;
 * when nothing matches, the model is added as new.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;

using AutoMapper;

using Microsoft.EntityFrameworkCore;

using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ixraren.data.am.module.repositories.base_implements;

internal class PropertySchemasWriteableRepository<TPropertySchema> :WriteableRepository<PropertySchemaOutput,TPropertySchema> 
    where TPropertySchema : PropertySchema, new()
{
    public PropertySchemasWriteableRepository(AmContext context, IMapper mapper) : base(context, mapper)
    {
    }

    protected override async ValueTask Update(TPropertySchema model, CancellationToken token)
    {
        var local = Set.Local.FirstOrDefault(x => x.Id == model.Id);
        local ??= Set.Local.FirstOrDefault(x => x.PropertyId == model.PropertyId);
        // Checking tracked entities first avoids loading a second instance of a schema the context
        // already tracks.
        local ??= await Set.FirstOrDefaultAsync(x => x.Id == model.Id || x.PropertyId == model.PropertyId, token);
        
        if (local is not null)
        {
            var entry = Set.Entry(local);
            // The stored schema takes the model's values; its key, serial number and times stay.
            (model.Id, model.SerialId, model.CreatedAt, model.UpdatedAt) = (local.Id, local.SerialId, local.CreatedAt, local.UpdatedAt);
            entry.CurrentValues.SetValues(model);
            entry.State = EntityState.Modified;
            
            // Only non-null values stay marked as modified, so a property the model leaves null is
            // left out of the UPDATE and its stored column keeps its value.
            foreach (var property in entry.Properties.Where(property => property.Metadata.IsPrimaryKey() is false))
            {
                property.IsModified = property.CurrentValue is not null;
            }
        }
        else
        {
            Set.Add(model);
        }
    }
}
