/*
 * Manages the signed-in user against the backend through IDatabaseService, keeping the credential
 * saved in SecurityService in step with the server. TryLoadLocalUserTaskAsync is the core: it
 * reads the saved token and asks the server for user data. On an OK reply it saves the returned
 * login and token and sets CurrentUser. Login, registration, and login, password or username
 * changes each send one request through a private Send helper; only on an OK status do they store
 * the new token and rerun that load, so CurrentUser reflects the change. InitTaskAsync runs the
 * first load, and InitOnReady lets later reconnects retry it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Hypocrite.Core.Container;
using Prism.Events;
using GalnoNia.Backend.Database.InternalServices.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.DataHolders;
using GalnoNia.Backend.Extensions;
using GalnoNia.Backend.Services.Events;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Requests;
using GalnoNia.Backend.Utils;
using System.Collections.Specialized;

namespace GalnoNia.Backend.Database.Services
{
    public class UserService : IUserService
    {
        #region Fields
        
        [Injection]
        private ISecurityService SecurityService { get; set; }

        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        [Injection]
        private IEventAggregator EventAggregator { get; set; }

        [Injection]
        private IWebService WebService { get; set; }

        #endregion

        #region Methods

        public async Task InitTaskAsync()
        {
            await TryLoadLocalUserTaskAsync();
        }

        /// <summary>
        /// After this, each InternetConnectionChangedEvent reaches OnInternetConnectionChanged, so
        /// a start with no connection or no saved user can still load the stored user once
        /// connectivity returns.
        /// </summary>
        public void InitOnReady()
        {
            var e = EventAggregator.GetEvent<InternetConnectionChangedEvent>();
            e.Subscribe(OnInternetConnectionChanged);
        }

        /// <summary>
        /// The event publisher does not await this async void handler. A disconnect (false) does
        /// nothing, and a reconnect while CurrentUser is set skips the reload, so an active session
        /// is not fetched again.
        /// </summary>
        private async void OnInternetConnectionChanged(bool connected)
        {
            if(connected && SecurityService.CurrentUser == null)
                await TryLoadLocalUserTaskAsync();
        }

        /// <summary>
        /// Вышел из аккаунта и перезапустил пользователя
        /// </summary>
        public async Task LogOutUserTaskAsync()
        {
            // Token and saved credential are cleared before the reload. If LoadUserCredential then
            // yields a blank login or token, the reload returns at its first check. This method
            // makes no SetCurrentUser call of its own.
            WebService.ResetToken();
            SecurityService.RemoveUserCredential();
            await TryLoadLocalUserTaskAsync();
        }

        /// <summary>
        /// Item1 is only tested for being blank, and Item2 is the token, set on WebService before
        /// the user-data request. Any status other than OK leaves the saved credential and
        /// CurrentUser untouched, though the token stays set on WebService. On OK, the server's
        /// UserLogin and AccessToken overwrite the saved pair, and then CurrentUser is replaced
        /// with result.ToUser().
        /// </summary>
        public async Task TryLoadLocalUserTaskAsync()
        {
            var credential = SecurityService.LoadUserCredential();
            if (string.IsNullOrWhiteSpace(credential.Item1) || string.IsNullOrWhiteSpace(credential.Item2))
                return;

            WebService.SetToken(credential.Item2);
            var result = await SendGetUserData();

            if (result?.StatusCode != HttpStatusCode.OK)
                return;

            SecurityService.SaveUserCredential(result.UserLogin, result.AccessToken);
            SecurityService.SetCurrentUser(result.ToUser());
        }

        /// <summary>
        /// On OK, the login the user typed, not one from the server, is saved with the new token;
        /// the reload replaces it with the server's UserLogin if that request succeeds. The value
        /// returned is the login reply, so the reload's own outcome is not reported.
        /// </summary>
        public async Task<AuthResult> TryLogInUserTaskAsync(User pseudoUser)
        {
            var result = await SendLogInRequest(pseudoUser.Login, pseudoUser.Password);
            if (result.StatusCode != HttpStatusCode.OK)
                return result;

            SecurityService.SaveUserCredential(pseudoUser.Login, result.AccessToken);
            await TryLoadLocalUserTaskAsync();
            return result;
        }

        public async Task<AuthResult> TryRegisterUserTaskAsync(User pseudoUser, string verificationCode)
        {
            var result = await SendRegisterRequest(pseudoUser, verificationCode);
            if (result.StatusCode != HttpStatusCode.OK)
                return result;

            // Registration saves the server's UserLogin rather than pseudoUser.Login, then reloads
            // the user the same way as login.
            SecurityService.SaveUserCredential(result.UserLogin, result.AccessToken);
            await TryLoadLocalUserTaskAsync();
            return result;
        }

        /// <summary>
        /// Email verification and, on the next line, password reset only pass on the server's
        /// result; neither saves a credential nor reloads the user.
        /// </summary>
        public async Task<AuthResult> TryVerifyEmailTaskAsync(string email, bool shouldExist) => await SendTryVerifyEmailRequestAsync(email, shouldExist);

        public async Task<AuthResult> TryResetPasswordTaskAsync(string email, string newPassword, string code) => await SendTryResetPasswordRequestAsync(email, newPassword, code);

        public async Task<AuthResult> TryChangeLoginTaskAsync(string email, string code)
        {
            var result = await SendTryChangeEmailRequestAsync(email, code);
            if (result.StatusCode != HttpStatusCode.OK)
                return result;

            // The new email is saved as the login, alongside the token from the change reply.
            SecurityService.SaveUserCredential(email, result.AccessToken);
            await TryLoadLocalUserTaskAsync();
            return result;
        }

        public async Task<AuthResult> TryChangePasswordTaskAsync(string oldPassword, string newPassword)
        {
            var result = await SendTryChangePasswordRequestAsync(oldPassword, newPassword);
            if (result.StatusCode != HttpStatusCode.OK)
                return result;

            // Password and username changes reuse CurrentUser.Login when saving the new token, so
            // a current user must be set when the reply is OK.
            SecurityService.SaveUserCredential(SecurityService.CurrentUser.Login, result.AccessToken);
            await TryLoadLocalUserTaskAsync();
            return result;
        }

        public async Task<AuthResult> TryChangeUsernameTaskAsync(string newUsername)
        {
            var result = await SendTryChangeUsernameRequestAsync(newUsername);
            if (result.StatusCode != HttpStatusCode.OK)
                return result;

            SecurityService.SaveUserCredential(SecurityService.CurrentUser.Login, result.AccessToken);
            await TryLoadLocalUserTaskAsync();
            return result;
        }

        public async Task<AuthResult> TrySetImageTaskAsync(string filePath)
        {
            // Nothing is sent for a missing file or for an extension absent from
            // CommonHelper.ContentTypeMap; both cases return an InternalServerError result with a
            // short ServerReply. Path.GetExtension keeps the dot, so "photo.png" looks up ".png".
            if (!File.Exists(filePath))
                return new AuthResult() { ServerReply = "No file", StatusCode = HttpStatusCode.InternalServerError };

            if (!CommonHelper.ContentTypeMap.TryGetValue(Path.GetExtension(filePath), out var contentType))
                return new AuthResult() { ServerReply = "Cringe data", StatusCode = HttpStatusCode.InternalServerError };

            using var multipartFormContent = new MultipartFormDataContent();

            // The file is opened for reading and sent as a part named "img", with its own file
            // name and the mapped content type. Disposing the multipart content at method end,
            // after the awaited send, also disposes this part and its file stream.
            var content = new StreamContent(File.OpenRead(filePath));
            
            content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            multipartFormContent.Add(content, "img", Path.GetFileName(filePath));
            
            return await SendSetUserImageRequest(multipartFormContent);
        }

        /// <summary>
        /// The request object is kept because its Response is read after the call. An empty array,
        /// never null, comes back when the request fails or the reply's media type lacks "image".
        /// For example, "image/png" passes, while "application/json" or a missing Content-Type
        /// header does not, since ?? false makes the comparison true.
        /// </summary>
        public async Task<byte[]> TryGetImageTaskAsync()
        {
            var request = new GetRequest(new NameValueCollection());
            var requestResult =
                await DatabaseService.GetRequestTaskAsync(request, DatabaseMethods.UserTryGetImage);

            if (!requestResult.IsExecutedNormally ||
                (request?.Response?.Content.Headers.ContentType?.MediaType.Contains("image") ?? false) == false)
                return new byte[] { };

            return await request.Response.Content.ReadAsByteArrayAsync();
        }

        /// <summary>
        /// The GET carries an empty parameter collection. Unlike the other helpers, any failure is
        /// reported as InternalServerError whatever requestResult.StatusCode was, so
        /// TryLoadLocalUserTaskAsync treats every failure as not OK.
        /// </summary>
        private async Task<AuthResult> SendGetUserData()
        {
            var data = new NameValueCollection();
            var requestResult = await DatabaseService.GetRequestTaskAsync(new GetRequest(data), DatabaseMethods.UserGetData);
            if (requestResult.IsExecutedNormally)
            {
                var obj = requestResult.GetResult<AuthResult>();
                if (obj != null)
                {
                    obj.StatusCode = requestResult.StatusCode;
                    return obj;
                }
            }

            return new AuthResult() { ServerReply = requestResult.GetResult<string>(), StatusCode = HttpStatusCode.InternalServerError};
        }

        /// <summary>
        /// Credentials travel as form fields named login and password. This and the following
        /// helpers share one shape: a parsed AuthResult gets the request's HTTP status. A failed
        /// request or unparsed reply is wrapped as the reply text with that same status, so callers
        /// compare StatusCode to OK either way.
        /// </summary>
        private async Task<AuthResult> SendLogInRequest(string login, string password)
        {
            var data = new NameValueCollection()
            {
                { "login", login },
                { "password", password },
            };
            var requestResult = await DatabaseService.PostRequestTaskAsync(new PostRequest(data), DatabaseMethods.UserTryEnter);
            if (requestResult.IsExecutedNormally)
            {
                var obj = requestResult.GetResult<AuthResult>();
                if (obj != null)
                {
                    obj.StatusCode = requestResult.StatusCode;
                    return obj;
                }
            }

            return new AuthResult() { ServerReply = requestResult.GetResult<string>(), StatusCode = requestResult.StatusCode };
        }

        private async Task<AuthResult> SendRegisterRequest(User user, string verificationCode)
        {
            // Besides the user's own fields, the local PC user name from SecurityService is sent
            // as innerUsername.
            var data = new NameValueCollection()
            {
                { "nickname", user.Nickname},
                { "firstname", user.Firstname},
                { "surname", user.Surname},
                { "innerUsername", SecurityService.GetPcUserName()},
                { "login", user.Login},
                { "password", user.Password},
                { "verificationNumber", verificationCode},
            };
            var requestResult = await DatabaseService.PostRequestTaskAsync(new PostRequest(data), DatabaseMethods.UserTryRegister);
            if (requestResult.IsExecutedNormally)
            {
                var obj = requestResult.GetResult<AuthResult>();
                if (obj != null)
                {
                    obj.StatusCode = requestResult.StatusCode;
                    return obj;
                }
            }

            return new AuthResult() { ServerReply = requestResult.GetResult<string>(), StatusCode = requestResult.StatusCode };
        }

        private async Task<AuthResult> SendTryVerifyEmailRequestAsync(string email, bool shouldExist)
        {
            var data = new NameValueCollection()
            {
                { "login", email},
                { "shouldExist", shouldExist.ToString()},
            };
            var requestResult = await DatabaseService.GetRequestTaskAsync(new GetRequest(data), DatabaseMethods.UserVerifyEmail);
            if (requestResult.IsExecutedNormally)
            {
                var obj = requestResult.GetResult<AuthResult>();
                if (obj != null)
                {
                    obj.StatusCode = requestResult.StatusCode;
                    return obj;
                }
            }

            return new AuthResult() { ServerReply = requestResult.GetResult<string>(), StatusCode = requestResult.StatusCode };
        }

        private async Task<AuthResult> SendTryResetPasswordRequestAsync(string email, string newPassword, string code)
        {
            var data = new NameValueCollection()
            {
                { "login", email},
                { "password", newPassword},
                { "verificationNumber", code},
            };
            // Password reset, login change, password change and username change all go out as PUT
            // requests.
            var requestResult = await DatabaseService.PutRequestTaskAsync(new PutRequest(data), DatabaseMethods.UserTryResetPassword);
            if (requestResult.IsExecutedNormally)
            {
                var obj = requestResult.GetResult<AuthResult>();
                if (obj != null)
                {
                    obj.StatusCode = requestResult.StatusCode;
                    return obj;
                }
            }

            return new AuthResult() { ServerReply = requestResult.GetResult<string>(), StatusCode = requestResult.StatusCode };
        }

        private async Task<AuthResult> SendTryChangeEmailRequestAsync(string newLogin, string code)
        {
            var data = new NameValueCollection()
            {
                { "login", newLogin},
                { "verificationNumber", code},
            };
            var requestResult = await DatabaseService.PutRequestTaskAsync(new PutRequest(data), DatabaseMethods.UserTryChangeLogin);
            if (requestResult.IsExecutedNormally)
            {
                var obj = requestResult.GetResult<AuthResult>();
                if (obj != null)
                {
                    obj.StatusCode = requestResult.StatusCode;
                    return obj;
                }
            }

            return new AuthResult() { ServerReply = requestResult.GetResult<string>(), StatusCode = requestResult.StatusCode };
        }

        private async Task<AuthResult> SendTryChangePasswordRequestAsync(string oldPassword, string newPassword)
        {
            var data = new NameValueCollection()
            {
                { "oldPassword", oldPassword},
                { "password", newPassword},
            };
            var requestResult = await DatabaseService.PutRequestTaskAsync(new PutRequest(data), DatabaseMethods.UserTryChangePassword);
            if (requestResult.IsExecutedNormally)
            {
                var obj = requestResult.GetResult<AuthResult>();
                if (obj != null)
                {
                    obj.StatusCode = requestResult.StatusCode;
                    return obj;
                }
            }

            return new AuthResult() { ServerReply = requestResult.GetResult<string>(), StatusCode = requestResult.StatusCode };
        }

        private async Task<AuthResult> SendTryChangeUsernameRequestAsync(string newUsername)
        {
            var data = new NameValueCollection()
            {
                { "nickname", newUsername},
            };
            var requestResult = await DatabaseService.PutRequestTaskAsync(new PutRequest(data), DatabaseMethods.UserTryChangeUsername);
            if (requestResult.IsExecutedNormally)
            {
                var obj = requestResult.GetResult<AuthResult>();
                if (obj != null)
                {
                    obj.StatusCode = requestResult.StatusCode;
                    return obj;
                }
            }

            return new AuthResult() { ServerReply = requestResult.GetResult<string>(), StatusCode = requestResult.StatusCode };
        }

        private async Task<AuthResult> SendSetUserImageRequest(MultipartFormDataContent content)
        {
            // The name-value collection is empty, and the multipart body goes in as PutRequest's
            // third argument. The reply is never parsed as AuthResult, so the result carries only
            // the status and reply text, with no AccessToken, and TrySetImageTaskAsync does not
            // reload the user.
            var data = new NameValueCollection();
            var requestResult = await DatabaseService.PutRequestTaskAsync(new PutRequest(data, null, content), DatabaseMethods.UserTrySetImage);
            if (requestResult.IsExecutedNormally)
                return new AuthResult() { StatusCode = requestResult.StatusCode, ServerReply = requestResult.GetResult<string>() };

            return new AuthResult() { ServerReply = requestResult.GetResult<string>(), StatusCode = requestResult.StatusCode };
        }
        #endregion
    }
}
