/*
 * Backs the login dialog. OK or Enter first flags an empty login or password and stops there
 * without contacting the server. Otherwise it builds a User, with the password passed through
 * CommonHelper.CreateMD5, and awaits UserService.TryLogInUserTaskAsync while holding a progress
 * waiter and disabling buttons. The returned HTTP status decides which error flag shows and
 * whether the dialog closes with OK. Cancel or Escape closes with Cancel, and the forgot-password
 * command closes with Abort, so the caller can tell the three outcomes apart.
 */
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows.Input;
using GalnoNia.Backend.Utils;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Database.Models;
using Avalonia.Input;
using System.Net;

namespace GalnoNia.ViewModels.DialogViewModels;

public class LoginDialogViewModel : DialogViewModelBase
{
	#region Injections Services

	[Injection]
	private IUserService UserService { get; set; }
	[Injection]
	private IWindowProgressService ProgressService { get; set; }

	#endregion

	#region Fields

	private string _login;
	private string _password;
	private bool _isEmptyLoginVisible;
	private bool _isEmptyPasswordVisible;
	private bool _isInvalidCredVisible;
	private bool _isServerErrorVisible;
	private bool _disableAllButtons;
	private ICommand _okCommand;
	private ICommand _cancelCommand;
	private ICommand _forgotPasswordCommand;
	#endregion

	#region Notify Properties

	[Notify]
	public string Login { get => _login; set => this.RaiseAndSetIfChanged(ref _login, value); }
	[Notify]
	public string Password { get => _password; set => this.RaiseAndSetIfChanged(ref _password, value); }
	[Notify]
	public bool IsEmptyLoginVisible { get => _isEmptyLoginVisible; set => this.RaiseAndSetIfChanged(ref _isEmptyLoginVisible, value); }
	[Notify]
	public bool IsEmptyPasswordVisible { get => _isEmptyPasswordVisible; set => this.RaiseAndSetIfChanged(ref _isEmptyPasswordVisible, value); }
	[Notify]
	public bool IsInvalidCredVisible { get => _isInvalidCredVisible; set => this.RaiseAndSetIfChanged(ref _isInvalidCredVisible, value); }
	[Notify]
	public bool IsServerErrorVisible { get => _isServerErrorVisible; set => this.RaiseAndSetIfChanged(ref _isServerErrorVisible, value); }
	[Notify]
	public bool DisableAllButtons { get => _disableAllButtons; set => this.RaiseAndSetIfChanged(ref _disableAllButtons, value); }

	[Notify]
	public ICommand OKCommand { get => _okCommand; set => this.RaiseAndSetIfChanged(ref _okCommand, value); }
	[Notify]
	public ICommand CancelCommand { get => _cancelCommand; set => this.RaiseAndSetIfChanged(ref _cancelCommand, value); }
	[Notify]
	public ICommand ForgotPasswordCommand { get => _forgotPasswordCommand; set => this.RaiseAndSetIfChanged(ref _forgotPasswordCommand, value); }

	#endregion

	#region Constructor

	public LoginDialogViewModel()
	{
		OKCommand = new DelegateCommand(TryNormalCloseDialog);
		CancelCommand = new DelegateCommand(() => CloseDialog(ButtonResult.Cancel));
		// Abort is the result that signals a forgot-password request rather than a failed or
		// cancelled login.
		ForgotPasswordCommand = new DelegateCommand(() => CloseDialog(ButtonResult.Abort));
	}

	#endregion

	#region Private methods

	protected override void OnKeyDown(KeyEventArgs keyArgs)
	{
		if (keyArgs.Key == Key.Enter)
		{
			TryNormalCloseDialog();
		}
		else if (keyArgs.Key == Key.Escape)
		{
			CloseDialog(ButtonResult.Cancel);
		}
	}

	private async void TryNormalCloseDialog()
	{
		// Both flags are recomputed on every attempt, so a warning clears once its field is
		// filled. For example, login "  " and password "x" set only IsEmptyLoginVisible and return
		// before any server call.
		IsEmptyLoginVisible = string.IsNullOrWhiteSpace(Login);
		IsEmptyPasswordVisible = string.IsNullOrWhiteSpace(Password);

		if (IsEmptyLoginVisible || IsEmptyPasswordVisible)
		{
			return;
		}

		// Paired with the RemoveWaiter after the await, which runs whatever status comes back.
		ProgressService.AddWaiter();
		DisableAllButtons = true;

		User user = new()
		{
			Login = Login,
			Password = CommonHelper.CreateMD5(Password),
		};

		// The request carries the value returned by CreateMD5, not the typed password.
		AuthResult authResult = await UserService.TryLogInUserTaskAsync(user);

		ProgressService.RemoveWaiter();
		// 500 or 502 shows the server error, and 401 shows invalid credentials. Both flags are
		// reassigned on every response, so a message from an earlier attempt is cleared. Any other
		// non-200 status, such as 404, shows neither message and leaves the dialog open.
		IsServerErrorVisible = authResult.StatusCode is HttpStatusCode.InternalServerError || authResult.StatusCode is HttpStatusCode.BadGateway;
		IsInvalidCredVisible = authResult.StatusCode is HttpStatusCode.Unauthorized;
		// Only a 200 response closes the dialog, with OK and no extra result object.
		if (authResult.StatusCode is HttpStatusCode.OK)
		{
			DisableAllButtons = false;
			CloseDialog(ButtonResult.OK);
		}
		// Re-enables the buttons so the user can retry after a failed attempt.
		DisableAllButtons = false;
	}

	#endregion
}
