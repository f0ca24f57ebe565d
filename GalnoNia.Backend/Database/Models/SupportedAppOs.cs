/*
 * Links one app id to one supported operating-system id.
 */
namespace GalnoNia.Backend.Database.Models;

public class SupportedAppOs
{
    public int Id { get; set; }
    public int AppId { get; set; }
    public int OsId { get; set; }
}
