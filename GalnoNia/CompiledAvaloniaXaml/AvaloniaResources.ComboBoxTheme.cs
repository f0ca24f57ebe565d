using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml {
    public partial class AvaloniaResources
    {
        private partial class XamlClosure_91 {
            /// <summary>
            /// Builds the ComboBox control theme. The styles below reach template parts by the
            /// names "Background", "ContentPresenter", "PlaceholderTextBlock" and "DropDownGlyph".
            /// Those names must match the parts in the template built by XamlClosure_92.Build, or
            /// the styles silently match nothing.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                // Brushes use DynamicResourceExtension, so they follow theme and resource changes
                // at run time. "MainComboBoxItem" is looked up once, through ProvideValue, when
                // Build runs. It must be reachable from serviceProvider at that moment.
                return new ControlTheme(typeof(ComboBox))
                {
                    Setters =
                    {
                        new Setter(TemplatedControl.PaddingProperty, new DynamicResourceExtension("ComboBoxPadding")),
                        new Setter(Control.FocusAdornerProperty, null),
                        new Setter(ComboBox.MaxDropDownHeightProperty, 504d),
                        new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("TextForegroundBrush")),
                        new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent)),
                        new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("TabBrush")),
                        new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(2)),
                        new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(6)),
                        new Setter(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled),
                        new Setter(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto),
                        new Setter(Layoutable.MinHeightProperty, new DynamicResourceExtension("ComboBoxMinHeight")),
                        new Setter(ComboBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
                        new Setter(ComboBox.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                        new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left),
                        new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top),
                        new Setter(ComboBox.PlaceholderForegroundProperty, new DynamicResourceExtension("ComboBoxPlaceHolderForeground")),
                        new Setter(ItemsControl.ItemContainerThemeProperty,
                            new StaticResourceExtension("MainComboBoxItem").ProvideValue(serviceProvider)),
                        new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
                        {
                            Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_92.Build, serviceProvider)
                        })
                    },
                    Children =
                    {
                        new Style
                        {
                            // Read from the inside out: this ComboBox with :pointerover, then
                            // inside its template, the Border named "Background". Pointer-over and
                            // pressed both fill that Border with TabBrush, the same brush as its
                            // border. The :error style selects the same Border and swaps only its
                            // border brush.
                            Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pointerover")), typeof(Border)), "Background"),
                            Setters =
                            {
                                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("TabBrush"))
                            }
                        },
                        new Style
                        {
                            Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pressed")), typeof(Border)), "Background"),
                            Setters =
                            {
                                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("TabBrush"))
                            }
                        },
                        new Style
                        {
                            Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":error")), typeof(Border)), "Background"),
                            Setters =
                            {
                                new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("SystemControlErrorTextForegroundBrush"))
                            }
                        },
                        new Style
                        {
                            Selector = Selectors.Class(Selectors.Nesting(null), ":disabled"),
                            Children =
                            {
                                new Style
                                {
                                    // Nesting here stands for the enclosing :disabled selector, so
                                    // these setters apply only while the ComboBox is disabled.
                                    // This style is declared after the pointer-over and pressed
                                    // styles. Where both match the same Border, the later disabled
                                    // setters take effect.
                                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(Border)), "Background"),
                                    Setters =
                                    {
                                        new Setter(Border.BackgroundProperty, new DynamicResourceExtension("ComboBoxBackgroundDisabled")),
                                        new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ComboBoxBorderBrushDisabled"))
                                    }
                                },
                                new Style
                                {
                                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(ContentControl)), "ContentPresenter"),
                                    Setters =
                                    {
                                        new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("ComboBoxForegroundDisabled"))
                                    }
                                },
                                new Style
                                {
                                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(TextBlock)), "PlaceholderTextBlock"),
                                    Setters =
                                    {
                                        new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("ComboBoxForegroundDisabled"))
                                    }
                                },
                                new Style
                                {
                                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(PathIcon)), "DropDownGlyph"),
                                    Setters =
                                    {
                                        new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("ComboBoxDropDownGlyphForegroundDisabled"))
                                    }
                                }
                            }
                        }
                    }
                };
            }
        }
    }
}
