/*
 * Holds a list of name/value string pairs, which is empty by default.
 */
namespace ixraren.data.am.module.models;

class Parameters
{
    public Param[] Params = Array.Empty<Param>();
}

class Param
{
    public string Name { get; set; } = null!;
    public string Value { get; set; } = null!;
}
