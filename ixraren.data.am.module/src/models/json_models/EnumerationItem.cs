/*
 * One named enumeration value. new EnumerationItem() gives an empty name and an empty anonymous
 * object, but default leaves both null.
 */
namespace ixraren.data.am.module.models.json_models
{
  public readonly record struct EnumerationItem
  {
    public EnumerationItem()
    {
    }

    public string Name { get; init; } = "";
    public object Value { get; init; } = new { };

    public EnumerationItem(string name, object value)
    {
      Name = name;
      Value = value;
    }
  }
}
