/*
 * On view-ready, initializes the backend services and reports their progress as a percentage. It
 * then signals that the preview is done, through both the event aggregator and the preview window
 * view.
 */
using Hypocrite.Core.Interfaces.Presentation;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Mvvm;
using Hypocrite.Core.Events;
using Avalonia.Threading;
using GalnoNia.Backend.Utils;

namespace GalnoNia.ViewModels
{
    public class LoadingWindowViewModel : ViewModelBase
    {
        [Notify] public double ProgressValue { get; set; }
        
        public LoadingWindowViewModel()
        {
        }

        public override void OnViewReady()
        {
            base.OnViewReady();
            Init();
        }

        private async void Init()
        {
            await RegistrationHelper.InitBackendServices(Container,
                (c, t) =>
                {
                    Dispatcher.UIThread.Invoke(() =>
                    {
                        // Computes a percentage on the UI thread; for example, c=3 and t=12 give
                        // 3/12 * 100 = 25, and the float cast keeps the division fractional.
                        ProgressValue = (float)c / t * 100f;
                    });
                });

            EventAggregator.GetEvent<PreviewDoneEvent>().Publish();
            GetView<IPreviewWindow>().CallPreviewDoneEvent();
        }
    }
}
