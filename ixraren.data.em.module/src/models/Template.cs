/*
 * Entity for the templates table, with each column named through TemplateConstants. Json holds the
 * template body as raw bytes.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Consts = ixraren.data.em.module.consts.TemplateConstants;

namespace ixraren.data.em.module.models;


[Table(Consts.TABLE_NAME)]
internal class Template
{
    [Column(Consts.SERIAL_ID)]
    public int SerialId { get; set; }

    [Column(Consts.ID)]
    public Guid Id { get; set; }

    [Column(Consts.CREATED_AT)]
    public DateTime CreatedAt { get; set; }

    [Column(Consts.UPDATED_AT)]
    public DateTime UpdatedAt { get; set; }

    [Column(Consts.LOGIN)]
    public string Login { get; set; } = "";

    [Column(Consts.NAME)]
    public string Name { get; set; } = "";

    /// <summary>
    /// Starts empty rather than null. EmProfile turns these bytes into TemplateOutput.Data as
    /// UTF-8.
    /// </summary>
    [Column(Consts.JSON)]
    public byte[] Json { get; set; } = [];
}
