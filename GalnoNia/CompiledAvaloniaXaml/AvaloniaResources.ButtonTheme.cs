/*
 * Builds the control theme for Button: a transparent, borderless, left-aligned look whose
 * foreground, border brush, corner radius and padding come from dynamic resources, plus a template
 * made of a named border wrapping a content presenter. The template binds the border's brushes,
 * thickness, radius and padding to the button's own properties, so the theme setters reach what is
 * drawn. Nested styles restyle that border on pointer-over and press, scale the whole button down
 * while pressed through the render-transform transition, and dim the border when disabled. The
 * styles find the border by the name PART_MainBorder, so the template must keep that name.
 */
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

namespace CompiledAvaloniaXaml {
    public partial class AvaloniaResources {
        private class XamlClosure_78 {
            /// <summary>
            /// Returns the finished theme as an object; each call builds a new theme with new
            /// setters and styles.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider) {
                var theme = new ControlTheme { TargetType = typeof(Button) };

                theme.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent)));
                theme.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("ButtonForeground")));
                theme.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ButtonBorderBrush")));
                theme.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)));
                theme.Setters.Add(new Setter(TemplatedControl.CornerRadiusProperty, new DynamicResourceExtension("ControlCornerRadius")));
                theme.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new DynamicResourceExtension("ButtonPadding")));
                theme.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                theme.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
                // Identity baseline for the transition: the pressed style switches between this
                // and scale(0.94), and the transition interpolates between the two values.
                theme.Setters.Add(new Setter(Visual.RenderTransformProperty, TransformOperations.Parse("none")));
                theme.Setters.Add(new Setter(Visual.ClipToBoundsProperty, false));
                // 75 ms is the time for the pressed scale to take effect and to return.
                theme.Setters.Add(new Setter(Animatable.TransitionsProperty, new Transitions
                {
                    new TransformOperationsTransition
                    {
                        // Only RenderTransform changes are animated; brush and opacity changes
                        // from the styles below apply at once.
                        Property = Visual.RenderTransformProperty,
                        Duration = TimeSpan.FromMilliseconds(75)
                    }
                }));
                // The template is built anew for each button by ButtonTemplate.Build, which
                // creates the border the styles below target.
                theme.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<Button>(ButtonTemplate.Build)));

                // Nesting() anchors on the themed button and Template() steps into its template,
                // so this matches only that button's own PART_MainBorder, not any border inside
                // its content.
                var pointerOverStyle = new Style(x => x.Nesting().Class(":pointerover").Template().OfType<Border>().Name("PART_MainBorder"));
                pointerOverStyle.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("TabBrush")));
                pointerOverStyle.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ButtonBorderBrushPointerOver")));
                theme.Children.Add(pointerOverStyle);

                // No Template() step here, so the scale applies to the button itself and shrinks
                // border and content together; for example, a 100 by 40 button renders at 94 by
                // 37.6 around its centre.
                var pressedStyle = new Style(x => x.Nesting().Class(":pressed"));
                pressedStyle.Setters.Add(new Setter(Visual.RenderTransformProperty, TransformOperations.Parse("scale(0.94)")));
                theme.Children.Add(pressedStyle);

                // Same target and background resource as the pointer-over style, so a press keeps
                // the TabBrush background and changes only the border brush resource.
                var pressedBorderStyle = new Style(x => x.Nesting().Class(":pressed").Template().OfType<Border>().Name("PART_MainBorder"));
                pressedBorderStyle.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("TabBrush")));
                pressedBorderStyle.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ButtonBorderBrushPressed")));
                theme.Children.Add(pressedBorderStyle);

                // Opacity is set on the border, and because the content presenter is its child,
                // the content dims with it.
                var disabledStyle = new Style(x => x.Nesting().Class(":disabled").Template().OfType<Border>().Name("PART_MainBorder"));
                disabledStyle.Setters.Add(new Setter(Visual.OpacityProperty, 0.64d));
                disabledStyle.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ButtonBorderBrushDisabled")));
                theme.Children.Add(disabledStyle);

                return theme;
            }

            private class ButtonTemplate {
                /// <summary>
                /// Creates the border and presenter, names them and registers each name in the
                /// given scope. BeginInit and EndInit bracket the setup, closing the inner
                /// presenter before the outer border.
                /// </summary>
                public static Control Build(Button button, INameScope scope) {
                    var border = new Border();
                    border.BeginInit();
                    border.Name = "PART_MainBorder";
                    scope.Register("PART_MainBorder", border);
                    // These template bindings carry the theme's Background, BorderBrush,
                    // BorderThickness, CornerRadius and Padding from the button onto the border.
                    border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                    border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                    border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                    border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
                    border.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());
                    // A transparent, zero-size shadow set at Template priority, so higher-priority
                    // values can replace it.
                    border.SetValue(Border.BoxShadowProperty, BoxShadows.Parse("0 0 0 0 #00000000"), BindingPriority.Template);

                    var presenter = new ContentPresenter();
                    presenter.BeginInit();
                    border.Child = presenter;
                    presenter.Name = "PART_ContentPresenter";
                    scope.Register("PART_ContentPresenter", presenter);
                    // The presenter's own background, border and radius are cleared so only the
                    // outer border draws chrome.
                    presenter.SetValue(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent), BindingPriority.Template);
                    presenter.SetValue(ContentPresenter.BorderBrushProperty, new ImmutableSolidColorBrush(Colors.Transparent), BindingPriority.Template);
                    presenter.SetValue(ContentPresenter.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d), BindingPriority.Template);
                    presenter.SetValue(ContentPresenter.CornerRadiusProperty, new CornerRadius(0d, 0d, 0d, 0d), BindingPriority.Template);
                    presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty).ProvideValue());
                    presenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty).ProvideValue());
                    // Zero because the border already applies the button's Padding, which keeps
                    // the padding from being added twice.
                    presenter.SetValue(ContentPresenter.PaddingProperty, new Thickness(0d, 0d, 0d, 0d), BindingPriority.Template);
                    // Lets an access-key marker in text content be treated as the button's access
                    // key.
                    presenter.SetValue(ContentPresenter.RecognizesAccessKeyProperty, true, BindingPriority.Template);
                    presenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty).ProvideValue());
                    presenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(ContentControl.VerticalContentAlignmentProperty).ProvideValue());
                    presenter.EndInit();
                    border.EndInit();
                    return border;
                }
            }
        }
    }
}
