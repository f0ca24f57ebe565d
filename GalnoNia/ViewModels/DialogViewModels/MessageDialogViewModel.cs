/*
 * Backs a generic message dialog whose Buttons value selects how keyboard shortcuts resolve. Each
 * command closes the dialog with its matching ButtonResult. Enter picks the affirmative answer and
 * Escape picks the dismissive one. When Buttons is the OK-only layout, Escape also answers OK.
 */
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows.Input;
using Avalonia.Input;

namespace GalnoNia.ViewModels.DialogViewModels;

public class MessageDialogViewModel : DialogViewModelBase
{
	#region Fields

	private DialogButtons _buttons;
	private string _title;
	private string _message;
	private ICommand _yesCommand;
	private ICommand _noCommand;
	private ICommand _okCommand;
	private ICommand _cancelCommand;
	#endregion

	#region Notify Properties

	[Notify]
	public DialogButtons Buttons { get => _buttons; set => this.RaiseAndSetIfChanged(ref _buttons, value); }
	[Notify]
	public string Title { get => _title; set => this.RaiseAndSetIfChanged(ref _title, value); }
	[Notify]
	public string Message { get => _message; set => this.RaiseAndSetIfChanged(ref _message, value); }
	[Notify]
	public ICommand YesCommand { get => _yesCommand; set => this.RaiseAndSetIfChanged(ref _yesCommand, value); }
	[Notify]
	public ICommand NoCommand { get => _noCommand; set => this.RaiseAndSetIfChanged(ref _noCommand, value); }
	[Notify]
	public ICommand OKCommand { get => _okCommand; set => this.RaiseAndSetIfChanged(ref _okCommand, value); }
	[Notify]
	public ICommand CancelCommand { get => _cancelCommand; set => this.RaiseAndSetIfChanged(ref _cancelCommand, value); }

	#endregion

	#region Constructor

	public MessageDialogViewModel()
	{
		OKCommand = new DelegateCommand(() => CloseDialog(ButtonResult.OK));
		CancelCommand = new DelegateCommand(() => CloseDialog(ButtonResult.Cancel));
		YesCommand = new DelegateCommand(() => CloseDialog(ButtonResult.Yes));
		NoCommand = new DelegateCommand(() => CloseDialog(ButtonResult.No));
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Traced for Buttons = YesNo: Enter closes with Yes and Escape with No. For OKCancel, Enter
	/// gives OK and Escape gives Cancel. Other keys are ignored.
	/// </summary>
	protected override void OnKeyDown(KeyEventArgs keyArgs)
	{
		if (keyArgs.Key == Key.Enter)
		{
			switch (Buttons)
			{
				case DialogButtons.OK:
				case DialogButtons.OKCancel:
					CloseDialog(ButtonResult.OK);
					break;

				case DialogButtons.YesNo:
					CloseDialog(ButtonResult.Yes);
					break;

				// Any other Buttons value leaves the dialog open when Enter is pressed.
				default:
					break;
			}
		}
		else if (keyArgs.Key == Key.Escape)
		{
			switch (Buttons)
			{
				// The OK-only layout has no negative choice, so Escape dismisses the dialog with
				// OK.
				case DialogButtons.OK:
					CloseDialog(ButtonResult.OK);
					break;

				case DialogButtons.OKCancel:
					CloseDialog(ButtonResult.Cancel);
					break;

				case DialogButtons.YesNo:
					CloseDialog(ButtonResult.No);
					break;

				// Any other Buttons value leaves the dialog open when Escape is pressed.
				default:
					break;
			}
		}
	}

	#endregion
}
