/*
 * Holds a user's profile and login data; AuthResult.ToUser fills only login, nickname and image
 * link.
 */
namespace GalnoNia.Backend.Database.Models;

public class User
{
    public int Id { get; set; }
    public string Nickname { get; set; }
    public string Firstname { get; set; }
    public string Surname { get; set; }
    public string InnerUserName { get; set; }
    public string Login { get; set; }
    public string Password { get; set; }
    public string ImageLink { get; set; }
};
