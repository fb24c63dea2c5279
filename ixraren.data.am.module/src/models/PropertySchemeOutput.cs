/*
 * Output record for a property scheme that also tracks which members were assigned: each setter
 * stores the value in its field and also under the member's name in Properties. Reads come from
 * the fields, so changing the dictionary directly does not change the properties. Assigning null
 * still adds the key, which tells "set to null" apart from "never set".
 */
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper.Configuration.Annotations;

namespace ixraren.data.am.module.models;

public record struct PropertySchemeOutput : IId, IPropertyValues
{
    /// <summary>
    /// SerialId is a plain auto-property and is never recorded in Properties.
    /// </summary>
    public int SerialId { get; set; }

    public Guid Id { get => _id; set => Properties["Id"] = _id = value; }

    public string? PropertyId { get => _propertyId; set => Properties["PropertyId"] = _propertyId = value; }

    public string? FriendlyName { get => _friendlyName; set => Properties["FriendlyName"] = _friendlyName = value; }

    public string? Description { get => _description; set => Properties["Description"] = _description = value; }

    public string? Type { get => _type; set => Properties["Type"] = _type = value; }

    public bool? Readonly { get => _isReadonly; set => Properties["Readonly"] = _isReadonly = value; }

    public bool? Internal { get => _isInternal; set => Properties["Internal"] = _isInternal = value; }

    public string? DefaultValue { get => _defaultValue; set => Properties["DefaultValue"] = _defaultValue = value; }

    public string? Constraint { get => _constraint; set => Properties["Constraint"] = _constraint = value; }

    public int EntryType { get => _entryType; set => Properties["EntryType"] = _entryType = value; }

    public DateTime? CreatedAt { get => _createdAt; set => Properties["CreatedAt"] = _createdAt = value; }

    public DateTime? UpdatedAt { get => _updatedAt; set => Properties["UpdatedAt"] = _updatedAt = value; }

    public Guid? PropertyCategoryId { get => _propertyCategoryId; set => Properties["PropertyCategoryId"] = _propertyCategoryId = value; }

    public PropertyCategoryOutput? PropertyCategory { get => _propertyCategory; set => Properties["PropertyCategory"] = _propertyCategory = value; }

    /// <summary>
    /// The dictionary is created on first access; because this is a struct, copies made before that
    /// point each create their own dictionary, while copies made after it share one. AutoMapper
    /// skips this member when mapping.
    /// </summary>
    [Ignore]
    public IDictionary<string, object?> Properties => _properties ??= new Dictionary<string, object?>();

    Guid _id;
    string? _propertyId;
    string? _friendlyName;
    string? _description;
    string? _type;
    bool? _isReadonly;
    bool? _isInternal;
    string? _defaultValue;
    string? _constraint;
    int _entryType;
    DateTime? _createdAt;
    DateTime? _updatedAt;
    Guid? _propertyCategoryId;

    PropertyCategoryOutput? _propertyCategory;
    IDictionary<string, object?>? _properties;
}
