// PropertyChanged.Fody weaves only the view models and models (BindableObject-derived); not App,
// views, controls or converters, which are Avalonia objects.
[assembly: PropertyChanged.FilterType(@"^GalnoNia\.(ViewModels|Models)\.")]
