using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Avalonia.Controls;
using Avalonia.Threading;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Interfaces.Home;

namespace GalnoNia.Views.HomeViews;

public partial class CarouselPageView : UserControl, ICarouselView
{
    /// <summary>
    /// Same length as the PageSlide in the XAML, so Move ends when the slide is in place.
    /// </summary>
    private static readonly TimeSpan SlideDuration = TimeSpan.FromMilliseconds(400);

    private ObservableCollection<Advertising> _advertisings;

    public CarouselPageView()
    {
        InitializeComponent();
    }

    public void SetUpAdvertising(ObservableCollection<Advertising> advertisings)
    {
        // Called on every attach; the model refills the same collection, so the view follows its
        // changes rather than taking a copy.
        if (_advertisings != null)
            _advertisings.CollectionChanged -= OnAdvertisingsChanged;

        _advertisings = advertisings;

        if (_advertisings != null)
            _advertisings.CollectionChanged += OnAdvertisingsChanged;

        slides.ItemsSource = advertisings;
        SelectFirstIfNone();
    }

    public async Task Move(bool toRight)
    {
        var count = slides.ItemCount;
        if (count < 2)
            return;

        // Wraps around at both ends.
        var index = Math.Max(slides.SelectedIndex, 0);
        slides.SelectedIndex = toRight ? (index + 1) % count : (index - 1 + count) % count;

        await Task.Delay(SlideDuration);
    }

    private void OnAdvertisingsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        Dispatcher.UIThread.Post(SelectFirstIfNone);
    }

    private void SelectFirstIfNone()
    {
        if (slides.SelectedIndex < 0 && slides.ItemCount > 0)
            slides.SelectedIndex = 0;
    }
}
