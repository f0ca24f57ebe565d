using Avalonia.Controls;
using Prism.Services.Dialogs;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Services;
using GalnoNia.ViewModels.DialogViewModels;
using GalnoNia.Views.DialogViews;

namespace GalnoNia.Extensions
{
    /// <summary>
    /// One call per dialog of the program, each over IDialogService.ShowDialog.
    /// </summary>
    public static class DialogServiceExtensions
    {
        /// <summary>
        /// Every method passes its callback through Safe, so ShowDialog never receives a null
        /// callback. A null callback becomes a no-op.
        /// </summary>
        public static void ShowMessageDialog(this IDialogService dialogService, string title, string message,
            DialogButtons buttons = DialogButtons.OK, Action<DialogResult<object>> callback = null)
        {
            dialogService.ShowDialog<MessageDialogView, MessageDialogViewModel, object>(vm =>
            {
                vm.Title = title;
                vm.Message = message;
                vm.Buttons = buttons;
            }, Safe(callback));
        }

        /// <summary>
        /// Only this dialog accepts an owner window. The others pass none.
        /// </summary>
        public static void ShowConfirmDialog(this IDialogService dialogService, string confirmText, bool isRedButton,
            Action<DialogResult<object>> callback, Window owner = null)
        {
            dialogService.ShowDialog<ConfirmDialogView, ConfirmDialogViewModel, object>(vm =>
            {
                vm.ConfirmText = confirmText;
                vm.IsRedButton = isRedButton;
            }, Safe(callback), owner);
        }

        /// <summary>
        /// maxLength defaults to 20. The validator goes to the view model unchanged and may be
        /// null.
        /// </summary>
        public static void ShowInputDialog(this IDialogService dialogService, string title, string fieldText, string hintText,
            Action<DialogResult<InputDialogViewModel.Result>> callback, int maxLength = 20,
            Func<string, Task<(bool, string)>> validator = null)
        {
            dialogService.ShowDialog<InputDialogView, InputDialogViewModel, InputDialogViewModel.Result>(vm =>
            {
                vm.Title = title;
                vm.FieldText = fieldText;
                vm.HintText = hintText;
                vm.MaxLength = maxLength;
                vm.Validator = validator;
            }, Safe(callback));
        }

        public static void ShowEnterKeyDialog(this IDialogService dialogService, Product product,
            Action<DialogResult<object>> callback)
        {
            dialogService.ShowDialog<EnterKeyDialogView, EnterKeyDialogViewModel, object>(vm =>
            {
                vm.Product = product;
            }, Safe(callback));
        }

        public static void ShowEnterAccessKeyDialog(this IDialogService dialogService, Product product, AccessType accessType,
            Action<DialogResult<EnterAccessKeyDialogViewModel.Result>> callback)
        {
            dialogService.ShowDialog<EnterAccessKeyDialogView, EnterAccessKeyDialogViewModel, EnterAccessKeyDialogViewModel.Result>(vm =>
            {
                vm.Product = product;
                vm.AccessType = accessType;
            }, Safe(callback));
        }

        public static void ShowParentManageDialog(this IDialogService dialogService, Product product, AccessType accessType,
            string parentAccessKey, Action<DialogResult<object>> callback = null)
        {
            dialogService.ShowDialog<ParentManageDialogView, ParentManageDialogViewModel, object>(vm =>
            {
                vm.Product = product;
                vm.AccessType = accessType;
                vm.ParentAccessKey = parentAccessKey;
            }, Safe(callback));
        }

        /// <summary>
        /// This dialog and the four after it take no input, so the configure action is empty.
        /// </summary>
        public static void ShowLoginDialog(this IDialogService dialogService, Action<DialogResult<object>> callback)
        {
            dialogService.ShowDialog<LoginDialogView, LoginDialogViewModel, object>(_ => { }, Safe(callback));
        }

        public static void ShowRegisterDialog(this IDialogService dialogService, Action<DialogResult<object>> callback)
        {
            dialogService.ShowDialog<RegisterDialogView, RegisterDialogViewModel, object>(_ => { }, Safe(callback));
        }

        public static void ShowResetPasswordDialog(this IDialogService dialogService, Action<DialogResult<object>> callback)
        {
            dialogService.ShowDialog<ResetPasswordDialogView, ResetPasswordDialogViewModel, object>(_ => { }, Safe(callback));
        }

        public static void ShowEditEmailDialog(this IDialogService dialogService, Action<DialogResult<object>> callback)
        {
            dialogService.ShowDialog<EditEmailDialogView, EditEmailDialogViewModel, object>(_ => { }, Safe(callback));
        }

        public static void ShowEditPasswordDialog(this IDialogService dialogService, Action<DialogResult<object>> callback)
        {
            dialogService.ShowDialog<EditPasswordDialogView, EditPasswordDialogViewModel, object>(_ => { }, Safe(callback));
        }

        /// <summary>
        /// Has no buttons: the updater closes the program when the download is done.
        /// </summary>
        public static void ShowSparkleDownloadDialog(this IDialogService dialogService, SoftHubUpdater updater)
        {
            // The explicit type argument is needed because a bare null gives no type for
            // inference.
            dialogService.ShowDialog<SparkleDownloadProgressView, SparkleDownloadProgressViewModel, object>(vm =>
            {
                vm.Updater = updater;
            }, Safe<object>(null));
        }

        /// <summary>
        /// A missing callback becomes a fresh no-op lambda on each call.
        /// </summary>
        private static Action<DialogResult<T>> Safe<T>(Action<DialogResult<T>> callback) => callback ?? (_ => { });
    }
}
