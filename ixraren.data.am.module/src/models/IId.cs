/*
 * Exposes a record's Guid key, as PropertySchemeOutput implements it.
 */
namespace ixraren.data.am.module.models;

public interface IId
{
    Guid Id { get; }
}
