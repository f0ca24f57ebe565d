using System.Collections.Specialized;
using System.Net;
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

namespace GalnoNia.Backend.Database.Services
{
    /// <summary>
    /// Licence questions go to the licence server with the licence hash stored for the product and
    /// access type; only a product that requires no activation is answered here. A failed or
    /// refused request never counts as activation.
    /// </summary>
    public class AppLicenseService : IAppLicenseService
    {
        /// <summary>
        /// "No particular access type": the licence hash is then built from every access type.
        /// </summary>
        public static readonly AccessType ACCESS_TYPE_NONE = new() { Id = -1, Name = "None", ActivationTypeId = (short)ActivationType.None };

        #region Fields

        [Injection]
        private IDatabaseService DatabaseService { get; set; }

        [Injection]
        private ISecurityService SecurityService { get; set; }

        [Injection]
        private IEventAggregator EventAggregator { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sends only appId, with no licence hash. Any failed or refused request gives an empty
        /// list, never null.
        /// </summary>
        public async Task<IList<AccessType>> GetAccessType(Product app)
        {
            var data = new NameValueCollection { { "appId", app.Id.ToString() } };
            var request = await DatabaseService.GetRequestTaskAsync(new GetRequest(data), DatabaseMethods.AppLicenseGetAccessTypes);

            return IsAnswered(request) ? request.GetResults<AccessType>() : new List<AccessType>();
        }

        public async Task<IsAppActivatedResult> IsAppActivated(Product app, AccessType accessType)
        {
            // Such products never reach the server, whatever access type is passed.
            if (!app.IsActivationRequired)
                return IsAppActivatedResult.NoNeedToActivate;

            var request = await DatabaseService.GetRequestTaskAsync(
                new GetRequest(await GetLicenseDataAsync(app, accessType)), DatabaseMethods.AppLicenseIsActivated);
            if (!IsAnswered(request))
                return IsAppActivatedResult.NotActivated;

            // The answer is the IsAppActivatedResult, by number or by name; anything else is a refusal.
            var text = (request.Result as string)?.Trim().Trim('"') ?? string.Empty;
            // IsDefined turns a parsed number that names no member into a refusal instead of
            // passing it on.
            return EnumHelper.EnumTryParse(text, out IsAppActivatedResult result) && Enum.IsDefined(result)
                ? result
                : IsAppActivatedResult.NotActivated;
        }

        public async Task<bool> IsParentLicense(Product app, AccessType accessType)
        {
            var request = await DatabaseService.GetRequestTaskAsync(
                new GetRequest(await GetLicenseDataAsync(app, accessType)), DatabaseMethods.AppLicenseIsParent);

            return IsTrue(request);
        }

        /// <summary>
        /// "-1" is sent when the caller gives no access key.
        /// </summary>
        public async Task<TeachingClass> GetTeachingClass(Product app, AccessType accessType, string accessKey = "-1")
        {
            var data = await GetLicenseDataAsync(app, accessType);
            data.Add("accessKey", accessKey);
            var request = await DatabaseService.GetRequestTaskAsync(new GetRequest(data), DatabaseMethods.AppLicenseGetTeachingClass);

            // Never null: no answer, or an empty result, gives a new TeachingClass.
            return (IsAnswered(request) ? request.GetResult<TeachingClass>() : null) ?? new TeachingClass();
        }

        public async Task<IList<ChildLicense>> GetChildLicenses(Product app, AccessType accessType, string accessKey = "-1")
        {
            var data = await GetLicenseDataAsync(app, accessType);
            data.Add("accessKey", accessKey);
            var request = await DatabaseService.GetRequestTaskAsync(new GetRequest(data), DatabaseMethods.AppLicenseGetChildLicenses);

            return IsAnswered(request) ? request.GetResults<ChildLicense>() : new List<ChildLicense>();
        }

        /// <summary>
        /// The put's result is not read, so this completes the same way whether or not the server
        /// applied the change.
        /// </summary>
        public async Task ChangeCurrentGroup(Product app, AccessType accessType, int group, string accessKey = "-1")
        {
            var data = await GetLicenseDataAsync(app, accessType);
            data.Add("group", group.ToString());
            data.Add("accessKey", accessKey);
            await DatabaseService.PutRequestTaskAsync(new PutRequest(data), DatabaseMethods.AppLicenseChangeCurrentGroup);
        }

        public async Task ChangeAccessKey(Product app, AccessType accessType, string newKey)
        {
            var data = await GetLicenseDataAsync(app, accessType);
            data.Add("newKey", newKey);
            await DatabaseService.PutRequestTaskAsync(new PutRequest(data), DatabaseMethods.AppLicenseChangeAccessKey);
        }

        /// <summary>
        /// Asks the server to activate the product with key. Only an answer that says activated and
        /// carries a licence hash and access type activates it; that hash is stored for later checks.
        /// </summary>
        public async Task<bool> TryActivateApp(Product app, string key)
        {
            var data = new NameValueCollection { { "appId", app.Id.ToString() }, { "key", key } };
            var request = await DatabaseService.PostRequestTaskAsync(new PostRequest(data), DatabaseMethods.AppLicenseTryActivate);
            if (!IsAnswered(request))
                return false;

            var result = request.GetResult<ActivationResult>();
            if (result is not { IsActivated: true } || string.IsNullOrEmpty(result.SecureHash) || result.AccessType == null)
                return false;

            // Saved under the access type the server returned, not one the caller chose. Later
            // calls must use that access type to find the hash.
            SecurityService.SaveAppLicenseHash(app, result.AccessType, result.SecureHash);
            // Published after the hash is saved, so a listener that re-checks the licence finds
            // it.
            EventAggregator.GetEvent<SomeLicenseAppliedEvent>().Publish();
            return true;
        }

        /// <summary>
        /// True only for an answered request whose text reads true. The child licence is identified
        /// only by its Id.
        /// </summary>
        public async Task<bool> TryResetChildKey(Product app, AccessType accessType, ChildLicense license)
        {
            var data = await GetLicenseDataAsync(app, accessType);
            data.Add("childLicenseId", license.Id.ToString());
            var request = await DatabaseService.PutRequestTaskAsync(new PutRequest(data), DatabaseMethods.AppLicenseTryResetChildKey);

            return IsTrue(request);
        }

        public async Task<bool> TryEnterParent(Product app, AccessType accessType, string key)
        {
            var data = await GetLicenseDataAsync(app, accessType);
            data.Add("accessKey", key);
            var request = await DatabaseService.GetRequestTaskAsync(new GetRequest(data), DatabaseMethods.AppLicenseTryEnterParent);

            return IsTrue(request);
        }

        /// <summary>
        /// appId, accessTypeId and the stored licence hash ("" when none is stored).
        /// </summary>
        private async Task<NameValueCollection> GetLicenseDataAsync(Product app, AccessType accessType)
        {
            // Null maps to ACCESS_TYPE_NONE, so accessTypeId is sent as -1 and the hash is looked
            // up under that same type.
            accessType ??= ACCESS_TYPE_NONE;
            var hash = await SecurityService.LoadAppLicenseHashAsyncTask(app, accessType);

            return new NameValueCollection
            {
                { "appId", app.Id.ToString() },
                { "accessTypeId", accessType.Id.ToString() },
                { "licenseHash", hash ?? string.Empty }
            };
        }

        /// <summary>
        /// Both conditions are required. A normal execution with any status other than 200, or a
        /// 200 from a failed execution, counts as no answer.
        /// </summary>
        private static bool IsAnswered(RequestResult request)
            => request.IsExecutedNormally && request.StatusCode == HttpStatusCode.OK;

        /// <summary>
        /// Whitespace and surrounding quotes are stripped so that a JSON "true" also parses.
        /// bool.TryParse ignores case; a null result or any other text gives false.
        /// </summary>
        private static bool IsTrue(RequestResult request)
            => IsAnswered(request) && bool.TryParse((request.Result as string)?.Trim().Trim('"'), out var value) && value;

        #endregion
    }
}
