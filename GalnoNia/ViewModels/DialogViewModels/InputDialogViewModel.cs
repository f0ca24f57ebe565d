/*
 * Backs a single-line text input dialog. OK (button or Enter) runs the optional Validator on
 * ResultText: when it rejects, the dialog shows the returned message and stays open; otherwise it
 * closes with OK and a Result holding the text. Cancel and Escape close with Cancel and no result.
 * While validation runs, a progress waiter is held and DisableAllButtons is set. Callers must set
 * HintText before the view is ready, because its visibility is computed only then.
 */
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Input;

namespace GalnoNia.ViewModels.DialogViewModels;

public class InputDialogViewModel : DialogViewModelBase
{
	#region Injections Services

	[Injection]
	private IWindowProgressService ProgressService { get; set; }

	#endregion

	#region Fields

	private int _maxLength;
	private string _title;
	private string _fieldText;
	private string _hintText;
	private string _errorText;
	/// <summary>
	/// Starts as an empty string, so the Validator and Result receive "" rather than null when
	/// nothing was typed.
	/// </summary>
	private string _resultText = "";
	private bool _isErrorVisible;
	private bool _isHintTextVisible;
	private bool _disableAllButtons;
	private ICommand _okCommand;
	private ICommand _cancelCommand;
	#endregion

	#region Notify Properties

	[Notify]
	public int MaxLength { get => _maxLength; set => this.RaiseAndSetIfChanged(ref _maxLength, value); }
	[Notify]
	public string Title { get => _title; set => this.RaiseAndSetIfChanged(ref _title, value); }
	[Notify]
	public string FieldText { get => _fieldText; set => this.RaiseAndSetIfChanged(ref _fieldText, value); }
	[Notify]
	public string HintText { get => _hintText; set => this.RaiseAndSetIfChanged(ref _hintText, value); }
	[Notify]
	public string ErrorText { get => _errorText; set => this.RaiseAndSetIfChanged(ref _errorText, value); }
	[Notify]
	public string ResultText { get => _resultText; set => this.RaiseAndSetIfChanged(ref _resultText, value); }
	[Notify]
	public bool IsErrorVisible { get => _isErrorVisible; set => this.RaiseAndSetIfChanged(ref _isErrorVisible, value); }
	[Notify]
	public bool IsHintTextVisible { get => _isHintTextVisible; set => this.RaiseAndSetIfChanged(ref _isHintTextVisible, value); }
	[Notify]
	public bool DisableAllButtons { get => _disableAllButtons; set => this.RaiseAndSetIfChanged(ref _disableAllButtons, value); }
	/// <summary>
	/// Returns (isValid, message), and the message is shown only when isValid is false. When null,
	/// OK closes the dialog without any check.
	/// </summary>
	public Func<string, Task<(bool, string)>> Validator { get; set; }

	[Notify]
	public ICommand OKCommand { get => _okCommand; set => this.RaiseAndSetIfChanged(ref _okCommand, value); }
	[Notify]
	public ICommand CancelCommand { get => _cancelCommand; set => this.RaiseAndSetIfChanged(ref _cancelCommand, value); }

	#endregion

	#region Constructor

	public InputDialogViewModel()
	{
		// Default limit, which the caller may overwrite after construction.
		MaxLength = 20;
		OKCommand = new DelegateCommand(TryNormalCloseDialog);
		CancelCommand = new DelegateCommand(() => CloseDialog(ButtonResult.Cancel));
	}

	#endregion

	#region Public methods

	public override void OnViewReady()
	{
		base.OnViewReady();

		// Evaluated once here, so later changes to HintText do not update the hint's visibility.
		IsHintTextVisible = !string.IsNullOrWhiteSpace(HintText);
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
		if (Validator != null)
		{
			// Each AddWaiter here is paired with a RemoveWaiter on both the failure and the
			// success branch, so the progress indicator does not stay on.
			ProgressService.AddWaiter();
			DisableAllButtons = true;

			(bool isValid, string message) = await Validator(ResultText);

			// On rejection the buttons are re-enabled and the method returns, leaving the dialog
			// open so the user can edit the text and try OK again.
			if (!isValid)
			{
				ErrorText = message;
				IsErrorVisible = true;
				ProgressService.RemoveWaiter();
				DisableAllButtons = false;
				return;
			}

			ProgressService.RemoveWaiter();
			DisableAllButtons = false;
		}

		// Reached either with no Validator or after validation passed.
		CloseDialog(ButtonResult.OK, new Result() { Text = ResultText });
	}

	#endregion

	#region Nested Classes

	public class Result
	{
		public string Text { get; set; }
	}

	#endregion
}
