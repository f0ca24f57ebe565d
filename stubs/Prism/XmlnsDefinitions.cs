// Stands in for Prism: maps the XAML prefix http://prismlibrary.com/ to the stand-in's namespaces.
using Avalonia.Metadata;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
