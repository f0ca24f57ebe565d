// Stands in for the program's server: the sign-in part. Users live in memory only (gone when the server
// stops); e-mail codes are printed to the console instead of being mailed; bearer tokens are random strings.
// Replies are AuthResult JSON objects; ServerReply and the status code carry what the dialogs check.
using System.Security.Cryptography;

namespace GalnoNia.ApiServer;

public class Accounts
{
    private readonly object _lock = new();
    private readonly List<Account> _users = new();
    private readonly Dictionary<string, Account> _tokens = new();
    private readonly Dictionary<string, string> _codes = new(StringComparer.OrdinalIgnoreCase);
    private int _nextId = 1;

    // GET login, shouldExist ("True"/"False"). Sends a 6-digit code to the console for that login (the
    // pending one, if any, until it is used).
    public IResult VerifyEmail(HttpRequest req)
    {
        var login = Q(req, "login");
        var shouldExist = bool.TryParse(Q(req, "shouldExist"), out var se) && se;
        lock (_lock)
        {
            if (string.IsNullOrWhiteSpace(login) || !login.Contains('@')) return Reply(400, "BadLogin");
            var exists = FindByLogin(login) != null;
            if (exists && !shouldExist) return Reply(400, "LoginInUse");
            if (!exists && shouldExist) return Reply(400, "LoginNotFound");

            // The dialogs ask again on every OK, the one that sends the code too: a pending code stays valid.
            if (!_codes.TryGetValue(login, out var code))
                _codes[login] = code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
            Console.WriteLine($"[mail] verification code for {login}: {code}");
            return Reply(200, "CodeSent");
        }
    }

    // POST login, password (the client sends the MD5 of the password).
    public IResult TryEnter(HttpRequest req)
    {
        lock (_lock)
        {
            var user = FindByLogin(Q(req, "login"));
            if (user == null || user.Password != Q(req, "password")) return Reply(401, "InvalidCredentials");
            Console.WriteLine($"[user] {user.Login} logged in");
            return Reply(200, "Ok", user, NewToken(user), req);
        }
    }

    // POST nickname, firstname, surname, innerUsername, login, password, verificationNumber.
    public IResult TryRegister(HttpRequest req)
    {
        var login = Q(req, "login");
        var nickname = Q(req, "nickname");
        lock (_lock)
        {
            if (string.IsNullOrWhiteSpace(login) || string.IsNullOrWhiteSpace(nickname) || string.IsNullOrEmpty(Q(req, "password")))
                return Reply(400, "BadRequest");
            if (FindByLogin(login) != null) return Reply(400, "LoginInUse");
            if (FindByNickname(nickname) != null) return Reply(400, "NicknameInUse");
            if (CheckCode(login, Q(req, "verificationNumber")) is { } codeError) return Reply(400, codeError);

            var user = new Account
            {
                Id = _nextId++, Login = login, Nickname = nickname, Password = Q(req, "password"),
                Firstname = Q(req, "firstname"), Surname = Q(req, "surname"), InnerUsername = Q(req, "innerUsername"),
            };
            _users.Add(user);
            Console.WriteLine($"[user] registered {user.Login} as {user.Nickname} (id {user.Id})");
            return Reply(200, "Ok", user, NewToken(user), req);
        }
    }

    // PUT login, password (new, MD5), verificationNumber (from verifyEmail with shouldExist=True).
    public IResult TryResetPassword(HttpRequest req)
    {
        var login = Q(req, "login");
        lock (_lock)
        {
            var user = FindByLogin(login);
            if (user == null) return Reply(400, "LoginNotFound");
            if (string.IsNullOrEmpty(Q(req, "password"))) return Reply(400, "CringePassword");
            if (CheckCode(login, Q(req, "verificationNumber")) is { } codeError) return Reply(400, codeError);

            user.Password = Q(req, "password");
            Console.WriteLine($"[user] password of {user.Login} reset");
            return Reply(200, "Ok", user, null, req);
        }
    }

    // PUT (bearer) login (the new e-mail), verificationNumber (from verifyEmail with shouldExist=False).
    public IResult TryChangeLogin(HttpRequest req)
    {
        var login = Q(req, "login");
        lock (_lock)
        {
            if (Caller(req, out var token) is not { } user) return Reply(401, "Unauthorized");
            if (string.IsNullOrWhiteSpace(login) || !login.Contains('@')) return Reply(400, "BadLogin");
            if (FindByLogin(login) is { } other && other != user) return Reply(400, "LoginInUse");
            if (CheckCode(login, Q(req, "verificationNumber")) is { } codeError) return Reply(400, codeError);

            Console.WriteLine($"[user] {user.Login} changed e-mail to {login}");
            user.Login = login;
            return Reply(200, "Ok", user, token, req);
        }
    }

    // PUT (bearer) oldPassword, password (both MD5).
    public IResult TryChangePassword(HttpRequest req)
    {
        lock (_lock)
        {
            if (Caller(req, out var token) is not { } user) return Reply(401, "Unauthorized");
            if (user.Password != Q(req, "oldPassword")) return Reply(401, "InvalidCredentials");
            if (string.IsNullOrEmpty(Q(req, "password"))) return Reply(400, "CringePassword");

            user.Password = Q(req, "password");
            Console.WriteLine($"[user] {user.Login} changed password");
            return Reply(200, "Ok", user, token, req);
        }
    }

    // PUT (bearer) nickname.
    public IResult TryChangeUsername(HttpRequest req)
    {
        var nickname = Q(req, "nickname");
        lock (_lock)
        {
            if (Caller(req, out var token) is not { } user) return Reply(401, "Unauthorized");
            if (string.IsNullOrWhiteSpace(nickname)) return Reply(400, "BadNickname");
            if (FindByNickname(nickname) is { } other && other != user) return Reply(400, "NicknameInUse");

            Console.WriteLine($"[user] {user.Login} changed nickname {user.Nickname} -> {nickname}");
            user.Nickname = nickname;
            return Reply(200, "Ok", user, token, req);
        }
    }

    // PUT (bearer) multipart body with the picture in the field "img". Replies plain text.
    public async Task<IResult> TrySetImage(HttpRequest req)
    {
        Account user;
        lock (_lock) user = Caller(req, out _);
        if (user == null) return Results.Text("Unauthorized", statusCode: 401);
        if (!req.HasFormContentType) return Results.Text("No file", statusCode: 400);

        var file = (await req.ReadFormAsync()).Files["img"];
        if (file == null || file.Length == 0) return Results.Text("No file", statusCode: 400);
        if (file.ContentType?.StartsWith("image/") != true) return Results.Text("Cringe data", statusCode: 400);

        using var ms = new MemoryStream();
        await file.CopyToAsync(ms);
        lock (_lock)
        {
            user.Image = ms.ToArray();
            user.ImageType = file.ContentType;
        }
        Console.WriteLine($"[user] {user.Login} set a picture ({file.ContentType}, {file.Length} bytes)");
        return Results.Text("Ok");
    }

    // GET (bearer): the picture bytes with its image content type; 404 when the user has none.
    public IResult TryGetImage(HttpRequest req)
    {
        lock (_lock)
        {
            if (Caller(req, out _) is not { } user) return Results.Text("Unauthorized", statusCode: 401);
            return user.Image == null ? Results.Text("No image", statusCode: 404) : Results.Bytes(user.Image, user.ImageType);
        }
    }

    // GET (bearer): the user's AuthResult.
    public IResult GetData(HttpRequest req)
    {
        lock (_lock)
        {
            if (Caller(req, out var token) is not { } user) return Reply(401, "Unauthorized");
            return Reply(200, "Ok", user, token, req);
        }
    }

    private string CheckCode(string login, string code)
    {
        if (!_codes.TryGetValue(login, out var expected)) return "VerificationEntryNotFound";
        if (expected != code?.Trim()) return "VerificationNumbersAreNotEqual";
        _codes.Remove(login);
        return null;
    }

    private Account Caller(HttpRequest req, out string token)
    {
        token = null;
        var header = req.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        token = header["Bearer ".Length..].Trim();
        return _tokens.GetValueOrDefault(token);
    }

    private string NewToken(Account user)
    {
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        _tokens[token] = user;
        return token;
    }

    private Account FindByLogin(string login) =>
        _users.FirstOrDefault(u => string.Equals(u.Login, login?.Trim(), StringComparison.OrdinalIgnoreCase));

    private Account FindByNickname(string nickname) =>
        _users.FirstOrDefault(u => string.Equals(u.Nickname, nickname?.Trim(), StringComparison.OrdinalIgnoreCase));

    private static string Q(HttpRequest req, string key) => req.Query[key].ToString();

    private static IResult Reply(int status, string serverReply, Account user = null, string token = null, HttpRequest req = null) =>
        Results.Json(new AuthReply
        {
            StatusCode = status,
            ServerReply = serverReply,
            AccessToken = token,
            UserLogin = user?.Login,
            NickName = user?.Nickname,
            ImageLink = user?.Image != null && req != null ? $"{req.Scheme}://{req.Host}/api/user/tryGetImage" : null,
            Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
        }, statusCode: status);

    /// <summary>Same names as the client's AuthResult.</summary>
    private class AuthReply
    {
        public int StatusCode { get; set; }
        public string AccessToken { get; set; }
        public string UserLogin { get; set; }
        public string NickName { get; set; }
        public string ImageLink { get; set; }
        public double Time { get; set; }
        public string ServerReply { get; set; }
    }

    private class Account
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string Nickname { get; set; }
        public string Password { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public string InnerUsername { get; set; }
        public byte[] Image { get; set; }
        public string ImageType { get; set; }
    }
}
