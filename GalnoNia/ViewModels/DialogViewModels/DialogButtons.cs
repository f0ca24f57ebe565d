namespace GalnoNia.ViewModels.DialogViewModels
{
    /// <summary>
    /// The button sets of the message dialog.
    /// </summary>
    public enum DialogButtons
    {
        OK,
        OKCancel,
        YesNo
    }
}
