/*
 * One queried entity: its key and its flag results, in flag order.
 */
namespace ixraren.data.am.module.repositories.flags;

internal sealed class EntityFlagRow
{
    public Guid Id { get; set; }
    public bool[] Values { get; set; } = [];
}
