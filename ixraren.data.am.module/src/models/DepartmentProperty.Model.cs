/*
 * Maps table department_property_schemas as a PropertySchema that also collects the
 * DepartmentProperty entries linked to it.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;


[Table("department_property_schemas")]
internal class DepartmentPropertySchema : PropertySchema
{
    /// <summary>
    /// Доп. параметры
    /// </summary>
    public ICollection<DepartmentProperty> ExtendedParams { get; set; } = [];
}
