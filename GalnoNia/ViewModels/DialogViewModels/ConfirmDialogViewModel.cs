/*
 * Confirmation dialog view model: the Yes and No commands and the Enter and Escape keys each close
 * the dialog with ButtonResult.Yes or ButtonResult.No, so mouse and keyboard give the same
 * results.
 */
using System.Windows.Input;
using Avalonia.Input;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace GalnoNia.ViewModels.DialogViewModels;

public class ConfirmDialogViewModel : DialogViewModelBase
{
    [Notify] public bool IsRedButton { get; set; }
    [Notify] public string ConfirmText { get; set; }
    [Notify] public ICommand YesCommand { get; set; }
    [Notify] public ICommand NoCommand { get; set; }
    
    public ConfirmDialogViewModel()
    {
        YesCommand = new DelegateCommand(() =>
        {
            CloseDialog(ButtonResult.Yes);
        });
        NoCommand = new DelegateCommand(() =>
        {
            CloseDialog(ButtonResult.No);
        });
    }
    
    /// <summary>
    /// Keys other than Enter and Escape are ignored and leave the dialog open.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs keyArgs)
    {
        if (Key.Enter == keyArgs.Key)
            CloseDialog(ButtonResult.Yes);
        else if (Key.Escape == keyArgs.Key)
            CloseDialog(ButtonResult.No);
    }
}
