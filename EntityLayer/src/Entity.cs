/*
 * Base class for the persisted entities, carrying audit, ownership, soft-delete and sync fields
 * that each derived table entity inherits.
 */
using Common;
using CommonLib;
using System.ComponentModel;

public class Entity
{
    public string? LastUpdatedBy { get; set; }
    public DateTime? LastUpdatedTime { get; set; }
    /// <summary>
    /// DefaultValue is metadata only, so a new instance still starts with IsUpdated null.
    /// </summary>
    [DefaultValue(true)]
    public bool? IsUpdated { get; set; }
    public string? CompanyId { get; set; }
    public string? RowIdUserWise { get; set; }
    public string? CreatedBy { get; set; }
    [DefaultValue(false)]
    public bool? IsDeleted { get; set; }
    public DateTime? CreatedTime { get; set; } = DateTime.Now;
    public Guid? ClientId { get; set; }
    public Guid Guid { get; set; }
}
