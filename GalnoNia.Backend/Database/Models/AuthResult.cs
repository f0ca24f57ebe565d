/*
 * Holds a server's reply to an authentication call, with HTTP status, token, profile fields and
 * timing.
 */
using System.Net;

namespace GalnoNia.Backend.Database.Models;

public class AuthResult
{
    public HttpStatusCode StatusCode { get; set; }
    public string AccessToken { get; set; }
    public string UserLogin { get; set; }
    public string NickName { get; set; }
    public string ImageLink { get; set; }
    public double Time { get; set; }
    public string ServerReply { get; set; }

    /// <summary>
    /// Copies only login, nickname and image link into a new User; Id, names and password stay at
    /// their defaults.
    /// </summary>
    public User ToUser()
    {
        return new User { Login = UserLogin, Nickname = NickName, ImageLink = ImageLink };
    }
};
