/*
 * Holds a teaching class record: its parent id and key, current available group, and group and
 * child counts.
 */
namespace GalnoNia.Backend.Database.Models;

public class TeachingClass
{
    public int Id { get; set; }
    public int ParentId { get; set; }
    public string ParentKey { get; set; }
    public int CurrentAvailableGroup { get; set; }
    public int GroupAmount { get; set; }
    public int ChildrenAmount { get; set; }
};
