/*
 * Loading window that closes itself on the UI thread once the preview reports it is done.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Hypocrite.Core.Interfaces.Presentation;
using Avalonia.Threading;

namespace GalnoNia.Views;

public partial class LoadingWindowView : Window, IPreviewWindow
{
    public LoadingWindowView()
    {
        InitializeComponent();
    }

    public void CallPreviewDoneEvent()
    {
        // Invoke runs the close on the UI thread, so callers on other threads can call this.
        Dispatcher.UIThread.Invoke(() => this.Close());
    }
}
