/*
 * Builds the control theme for MenuItem in code. It sets base setters for foreground, background,
 * padding and template, then adds nested styles for the icon, the :selected, :pressed, :disabled,
 * :open, :empty and :separator states. Most brushes and the padding come from resource keys looked
 * up at run time rather than fixed values. Build takes the service provider and hands it to the
 * deferred template factories, so templates are only built when a MenuItem applies them.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class AvaloniaResources
    {
        private partial class XamlClosure_107
        {
            /// <summary>
            /// The nesting selector stands for the MenuItem this theme targets, so each nested
            /// style starts from the themed control.
            /// </summary>
            private static Selector Nested() => Selectors.Nesting(null);

            /// <summary>
            /// Wraps the key in a dynamic resource reference, so the value is looked up where the
            /// theme is applied and follows later changes to that resource.
            /// </summary>
            private static Setter DynamicSetter(AvaloniaProperty property, string resourceKey)
            {
                return new Setter(property, new DynamicResourceExtension(resourceKey));
            }

            public static object Build(IServiceProvider serviceProvider)
            {
                var theme = new ControlTheme
                {
                    TargetType = typeof(MenuItem)
                };

                theme.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "TextForegroundBrush"));
                // Transparent is a fixed brush here, not a resource key, so it does not follow
                // resource changes.
                theme.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent)));
                theme.Add(DynamicSetter(TemplatedControl.PaddingProperty, "MenuFlyoutItemThemePaddingNarrow"));
                // The template content is a factory around XamlClosure_108.Build with the captured
                // service provider, so a new control tree is made for each MenuItem that uses this
                // template.
                theme.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_108.Build, serviceProvider)
                }));

                var iconStyle = new Style
                {
                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Nested(), ":icon")), typeof(ContentControl)), "PART_IconPresenter")
                };
                iconStyle.Add(new Setter(Visual.IsVisibleProperty, true));
                theme.Add(iconStyle);

                // Selected items get the TabBrush background on the layout root and a pointer-over
                // chevron fill.
                var selectedStyle = new Style
                {
                    Selector = Selectors.Class(Nested(), ":selected")
                };
                var selectedLayoutRoot = new Style
                {
                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Nested()), typeof(Border)), "PART_LayoutRoot")
                };
                selectedLayoutRoot.Add(DynamicSetter(Border.BackgroundProperty, "TabBrush"));
                selectedStyle.Add(selectedLayoutRoot);
                var selectedChevron = new Style
                {
                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Nested()), typeof(Path)), "PART_ChevronPath")
                };
                selectedChevron.Add(DynamicSetter(Shape.FillProperty, "MenuFlyoutSubItemChevronPointerOver"));
                selectedStyle.Add(selectedChevron);
                theme.Add(selectedStyle);

                var pressedStyle = new Style
                {
                    Selector = Selectors.Class(Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Nested(), ":pressed")), typeof(Border)), "PART_LayoutRoot"), ":pointerover")
                };
                pressedStyle.Add(DynamicSetter(Border.BackgroundProperty, "TabBrush"));
                var pressedChevron = new Style
                {
                    Selector = Selectors.Name(Selectors.OfType(Selectors.Descendant(Nested()), typeof(Path)), "PART_ChevronPath")
                };
                pressedChevron.Add(DynamicSetter(Shape.FillProperty, "MenuFlyoutSubItemChevronPressed"));
                pressedStyle.Add(pressedChevron);
                theme.Add(pressedStyle);

                var disabledStyle = new Style
                {
                    Selector = Selectors.Class(Nested(), ":disabled")
                };
                var disabledLayoutRoot = new Style
                {
                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Nested()), typeof(Border)), "PART_LayoutRoot")
                };
                // Disabled items draw their layout root at 60% opacity.
                disabledLayoutRoot.Add(new Setter(Visual.OpacityProperty, 0.6));
                disabledStyle.Add(disabledLayoutRoot);
                var disabledChevron = new Style
                {
                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Nested()), typeof(Path)), "PART_ChevronPath")
                };
                disabledChevron.Add(DynamicSetter(Shape.FillProperty, "MenuFlyoutSubItemChevronDisabled"));
                disabledStyle.Add(disabledChevron);
                theme.Add(disabledStyle);

                // Declared after the :disabled style, so when a style listed later sets the same
                // property, its value takes precedence.
                var openChevron = new Style
                {
                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Nested(), ":open")), typeof(Path)), "PART_ChevronPath")
                };
                openChevron.Add(DynamicSetter(Shape.FillProperty, "MenuFlyoutSubItemChevronSubMenuOpened"));
                theme.Add(openChevron);

                var emptyChevron = new Style
                {
                    Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Nested(), ":empty")), typeof(Path)), "PART_ChevronPath")
                };
                // Items with the :empty class hide the chevron.
                emptyChevron.Add(new Setter(Visual.IsVisibleProperty, false));
                theme.Add(emptyChevron);

                var separatorStyle = new Style
                {
                    Selector = Selectors.Class(Nested(), ":separator")
                };
                // Separator items swap the whole template for the one built by
                // XamlClosure_110.Build.
                separatorStyle.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_110.Build, serviceProvider)
                }));
                theme.Add(separatorStyle);

                return theme;
            }
        }
    }
}
