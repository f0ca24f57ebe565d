// PropertyChanged.Fody weaves only the backend's BindableObject-derived models.
[assembly: PropertyChanged.FilterType(@"^GalnoNia\.Backend\.(Database\.Models|Services\.Models)\.")]
