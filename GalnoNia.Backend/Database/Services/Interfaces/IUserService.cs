/*
 * Declares the user account operations. These are: initialization, loading a stored local user,
 * login and logout, registration with a verification code, and email verification. They also
 * include password reset, changes to login, password and username, and setting or reading the
 * profile image.
 */
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Database.Services.Interfaces;

public interface IUserService
{
    Task InitTaskAsync();

    void InitOnReady();

    Task TryLoadLocalUserTaskAsync();
    Task LogOutUserTaskAsync();

    Task<AuthResult> TryLogInUserTaskAsync(User pseudoUser);
    Task<AuthResult> TryRegisterUserTaskAsync(User pseudoUser, string verificationCode);

    Task<AuthResult> TryVerifyEmailTaskAsync(string email, bool shouldExist);

    Task<AuthResult> TryResetPasswordTaskAsync(string email, string newPassword, string code);

    Task<AuthResult> TryChangeLoginTaskAsync(string email, string code);

    Task<AuthResult> TryChangePasswordTaskAsync(string oldPassword, string newPassword);

    Task<AuthResult> TryChangeUsernameTaskAsync(string newUsername);

    Task<AuthResult> TrySetImageTaskAsync(string filePath);
    /// <summary>
    /// May return null instead of image bytes.
    /// </summary>
    Task<byte[]?> TryGetImageTaskAsync();
}
