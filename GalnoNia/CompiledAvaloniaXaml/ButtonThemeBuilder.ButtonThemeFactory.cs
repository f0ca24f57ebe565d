using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Transformation;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class ButtonThemeBuilder
    {
        /// <summary>
        /// Builds the Button control theme in code. The template is a Border named
        /// "PART_MainBorder" that wraps a ContentPresenter. The styles below find that Border by
        /// its name.
        /// </summary>
        private class ButtonThemeFactory
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                var theme = new ControlTheme(typeof(Button));

                theme.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("TabBrush")));
                theme.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("ButtonForeground")));
                theme.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("TabBrush")));
                theme.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(2, 2, 2, 2)));
                theme.Setters.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(10, 10, 10, 10)));
                theme.Setters.Add(new Setter(Layoutable.MinHeightProperty, 32d));
                theme.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new DynamicResourceExtension("ButtonPadding")));
                theme.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                theme.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
                // The rest value "none" gives the transition a start point. On :pressed the
                // transform becomes scale(0.94), and the transition animates both ways over 75 ms.
                theme.Setters.Add(new Setter(Visual.RenderTransformProperty, TransformOperations.Parse("none")));
                // Without this, scaling and the border's box shadow could be cut off at the
                // button's bounds.
                theme.Setters.Add(new Setter(Visual.ClipToBoundsProperty, false));

                var transitions = new Transitions();
                transitions.Add(new TransformOperationsTransition
                {
                    Property = Visual.RenderTransformProperty,
                    Duration = TimeSpan.FromMilliseconds(75)
                });
                theme.Setters.Add(new Setter(Animatable.TransitionsProperty, transitions));

                // The factory runs once per templated button, so every button gets its own Border
                // and presenter. The parent argument is not used.
                theme.Setters.Add(new Setter(TemplatedControl.TemplateProperty,
                    new FuncControlTemplate((parent, nameScope) => BorderTemplateFactory.Build(nameScope))));

                // This name must stay equal to the one registered in BorderTemplateFactory. On
                // pointer-over and on press the background turns transparent, so only the TabBrush
                // border stays visible.
                var pointerOverStyle = new Style(x => x.Nesting().Class(":pointerover").Template().OfType<Border>().Name("PART_MainBorder"));
                pointerOverStyle.Setters.Add(new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent)));
                theme.Children.Add(pointerOverStyle);

                // Targets the button itself rather than a template part, so the whole button,
                // border included, shrinks to 94% while pressed.
                var pressedStyle = new Style(x => x.Nesting().Class(":pressed"));
                pressedStyle.Setters.Add(new Setter(Visual.RenderTransformProperty, TransformOperations.Parse("scale(0.94)")));
                theme.Children.Add(pressedStyle);

                var pressedBorderStyle = new Style(x => x.Nesting().Class(":pressed").Template().OfType<Border>().Name("PART_MainBorder"));
                pressedBorderStyle.Setters.Add(new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent)));
                theme.Children.Add(pressedBorderStyle);

                // Opacity on the Border also dims the content inside it, because opacity applies
                // to the whole subtree.
                var disabledStyle = new Style(x => x.Nesting().Class(":disabled").Template().OfType<Border>().Name("PART_MainBorder"));
                disabledStyle.Setters.Add(new Setter(Visual.OpacityProperty, 0.64));
                disabledStyle.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ButtonBorderBrushDisabled")));
                theme.Children.Add(disabledStyle);

                return theme;
            }

            private class BorderTemplateFactory
            {
                /// <summary>
                /// Children are created and named inside their BeginInit/EndInit pair, and the
                /// presenter's EndInit runs before the border's. Registering in nameScope is what
                /// lets the styles and the control find the parts by name.
                /// </summary>
                public static Control Build(INameScope nameScope)
                {
                    var border = new Border();
                    border.BeginInit();
                    border.Name = "PART_MainBorder";
                    nameScope.Register("PART_MainBorder", border);
                    border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                    border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                    border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                    border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));
                    border.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                    // A fixed shadow string that is not bound to the button, so it cannot be
                    // changed per button through a property.
                    border.SetValue(Border.BoxShadowProperty, BoxShadows.Parse("0 4 12 0 #22000000"), BindingPriority.Template);

                    var contentPresenter = new ContentPresenter();
                    contentPresenter.BeginInit();
                    border.Child = contentPresenter;
                    contentPresenter.Name = "PART_ContentPresenter";
                    nameScope.Register("PART_ContentPresenter", contentPresenter);
                    // The presenter's own background, border and padding are neutralised. Only the
                    // outer Border draws chrome and applies the button's Padding.
                    contentPresenter.SetValue(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent), BindingPriority.Template);
                    contentPresenter.SetValue(ContentPresenter.BorderBrushProperty, new ImmutableSolidColorBrush(Colors.Transparent), BindingPriority.Template);
                    contentPresenter.SetValue(ContentPresenter.BorderThicknessProperty, new Thickness(0), BindingPriority.Template);
                    contentPresenter.SetValue(ContentPresenter.CornerRadiusProperty, new CornerRadius(0), BindingPriority.Template);
                    ContentBindingSetters.SetContentBinding(contentPresenter, BindingPriority.Template, new TemplateBinding(ContentControl.ContentProperty));
                    contentPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty));
                    contentPresenter.SetValue(ContentPresenter.PaddingProperty, new Thickness(0), BindingPriority.Template);
                    // Lets an underscore in string content mark the access key.
                    contentPresenter.SetValue(ContentPresenter.RecognizesAccessKeyProperty, true, BindingPriority.Template);
                    contentPresenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty));
                    contentPresenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(ContentControl.VerticalContentAlignmentProperty));
                    contentPresenter.EndInit();

                    border.EndInit();
                    return border;
                }

                private class ContentBindingSetters
                {
                    public static void SetContentBinding(ContentPresenter target, BindingPriority priority, IBinding value)
                    {
                        // A non-null binding is bound. Otherwise the value is set directly at the
                        // given priority. In the shown call the argument is always a new
                        // TemplateBinding.
                        if (value != null)
                        {
                            target.Bind(ContentPresenter.ContentProperty, value);
                            return;
                        }
                        target.SetValue(ContentPresenter.ContentProperty, value, priority);
                    }
                }
            }
        }
    }
}
