/*
 * Builds a ControlTheme for Button out of setters, a control template and three state styles, and
 * returns it to the resource dictionary that asks for it. Each Build call creates its own
 * XamlIlContext seeded with AppResources.Singleton. Around every object that resolves a dynamic
 * resource or converts a string, the code pushes that object onto the context's parent stack and
 * pops it afterwards, so lookups see the right parent chain. The template is not built here:
 * MainBorderTemplateFactory.Build runs later, once per templated button, and creates a Border
 * named PART_MainBorder around a ContentPresenter. The pointerover, pressed and disabled styles
 * target that border by name, so the name and the selectors must stay in step.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class ButtonThemeBuilder
    {
        private class DefaultButtonThemeFactory
        {
            /// <summary>
            /// Every PushParent in this method is matched by a PopParent before the enclosing
            /// object is added, and the theme itself stays on the stack from creation to the final
            /// pop. The result is typed as object but is always the ControlTheme.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                // The parent stack starts with the application resources, so dynamic resource keys
                // that no nearer parent defines can still resolve there.
                var context = new XamlIlContext.Context<ResourceDictionary>(serviceProvider, new object[] { AppResources.Singleton }, "avares://GalnoNia/Styles/Controls/Button.axaml");
                // A null provider is allowed; RootObject then stays unset and only the seeded
                // parents are available.
                if (serviceProvider != null)
                {
                    var rootProvider = serviceProvider.GetService(typeof(IRootObjectProvider));
                    if (rootProvider != null)
                    {
                        var root = ((IRootObjectProvider)rootProvider).RootObject;
                        // The cast throws if the root object is not a ResourceDictionary.
                        context.RootObject = (ResourceDictionary)root;
                    }
                }

                var theme = new ControlTheme();
                // The theme is pushed first so that every later setter and style sees it as an
                // ancestor while resolving resources.
                context.PushParent(theme);
                theme.TargetType = typeof(Button);
                // A fixed value needs no context work, so the setter is built inline without a
                // push.
                theme.Add(new Setter { Property = TemplatedControl.BackgroundProperty, Value = new ImmutableSolidColorBrush(Colors.Transparent) });

                var foregroundSetter = new Setter();
                context.PushParent(foregroundSetter);
                foregroundSetter.Property = TemplatedControl.ForegroundProperty;
                var foregroundResource = new DynamicResourceExtension("ButtonForeground");
                // The target property is set only for the duration of ProvideValue and cleared
                // right after, so no later object sees a stale target.
                context.ProvideTargetProperty = XamlIlHelpers.DynamicResourceTargetProperty();
                // A DynamicResourceExtension yields a binding that follows the ButtonForeground
                // key, so the foreground updates when that resource is replaced.
                var foregroundValue = foregroundResource.ProvideValue(context);
                context.ProvideTargetProperty = null;
                foregroundSetter.Value = foregroundValue;
                context.PopParent();
                theme.Add(foregroundSetter);

                var borderBrushSetter = new Setter();
                context.PushParent(borderBrushSetter);
                borderBrushSetter.Property = TemplatedControl.BorderBrushProperty;
                var borderBrushResource = new DynamicResourceExtension("ButtonBorderBrush");
                context.ProvideTargetProperty = XamlIlHelpers.DynamicResourceTargetProperty();
                var borderBrushValue = borderBrushResource.ProvideValue(context);
                context.ProvideTargetProperty = null;
                borderBrushSetter.Value = borderBrushValue;
                context.PopParent();
                theme.Add(borderBrushSetter);

                // With all four sides at 0, the border brushes set here and in the state styles
                // draw nothing unless a Button sets a nonzero BorderThickness, since the template
                // binds thickness to the button.
                theme.Add(new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(0.0, 0.0, 0.0, 0.0) });

                var cornerRadiusSetter = new Setter();
                context.PushParent(cornerRadiusSetter);
                cornerRadiusSetter.Property = TemplatedControl.CornerRadiusProperty;
                var cornerRadiusResource = new DynamicResourceExtension("ControlCornerRadius");
                context.ProvideTargetProperty = XamlIlHelpers.DynamicResourceTargetProperty();
                var cornerRadiusValue = cornerRadiusResource.ProvideValue(context);
                context.ProvideTargetProperty = null;
                cornerRadiusSetter.Value = cornerRadiusValue;
                context.PopParent();
                theme.Add(cornerRadiusSetter);

                // Padding 0 here reaches the border through its template binding; the presenter
                // adds none of its own.
                theme.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(0.0, 0.0, 0.0, 0.0) });
                theme.Add(new Setter { Property = Layoutable.HorizontalAlignmentProperty, Value = HorizontalAlignment.Left });
                theme.Add(new Setter { Property = Layoutable.VerticalAlignmentProperty, Value = VerticalAlignment.Center });

                var renderTransformSetter = new Setter();
                context.PushParent(renderTransformSetter);
                renderTransformSetter.Property = Visual.RenderTransformProperty;
                // "none" is converted with the context as descriptor, giving RenderTransform an
                // explicit resting value for the pressed scale to animate from and back to.
                renderTransformSetter.Value = new TransformConverter().ConvertFrom((ITypeDescriptorContext)context, CultureInfo.InvariantCulture, "none");
                context.PopParent();
                theme.Add(renderTransformSetter);

                theme.Add(new Setter { Property = Visual.ClipToBoundsProperty, Value = false });

                // This setter holds no markup extension, so it is built without pushing a parent.
                var transitionsSetter = new Setter { Property = Animatable.TransitionsProperty };
                var transitions = new Transitions();
                var transformTransition = new TransformOperationsTransition();
                // Only RenderTransform is animated; brush and opacity changes from the state
                // styles apply at once.
                transformTransition.Property = Visual.RenderTransformProperty;
                // 75 ms is the length of the press shrink and of the release back to full size.
                transformTransition.Duration = TimeSpan.FromMilliseconds(75);
                transitions.Add(transformTransition);
                transitionsSetter.Value = transitions;
                theme.Add(transitionsSetter);

                // The template content is wrapped in a deferred factory that captures this
                // context, so each button that applies the template gets a fresh Border tree from
                // MainBorderTemplateFactory.Build.
                theme.Add(new Setter
                {
                    Property = TemplatedControl.TemplateProperty,
                    Value = new ControlTemplate { Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(MainBorderTemplateFactory.Build, context) }
                });

                var pointerOverStyle = new Style();
                context.PushParent(pointerOverStyle);
                // The selector reads as ^:pointerover /template/ Border#PART_MainBorder: it styles
                // the named border inside the button's template while the pointer is over the
                // button.
                pointerOverStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pointerover")), typeof(Border)), "PART_MainBorder");
                pointerOverStyle.Add(new Setter { Property = Border.BackgroundProperty, Value = new ImmutableSolidColorBrush(Colors.Transparent) });
                var pointerOverBorderSetter = new Setter();
                context.PushParent(pointerOverBorderSetter);
                pointerOverBorderSetter.Property = Border.BorderBrushProperty;
                // The hovered border brush comes from its own resource key, so it can differ from
                // ButtonBorderBrush.
                var pointerOverResource = new DynamicResourceExtension("ButtonBorderBrushPointerOver");
                context.ProvideTargetProperty = XamlIlHelpers.DynamicResourceTargetProperty();
                var pointerOverValue = pointerOverResource.ProvideValue(context);
                context.ProvideTargetProperty = null;
                pointerOverBorderSetter.Value = pointerOverValue;
                context.PopParent();
                pointerOverStyle.Add(pointerOverBorderSetter);
                // This pop closes the style pushed before its selector was set, after the inner
                // setter's own pop.
                context.PopParent();
                theme.Add(pointerOverStyle);

                var pressedStyle = new Style();
                context.PushParent(pressedStyle);
                // Unlike the other state styles, this one styles the Button itself, because the
                // transform and its transition live on the button.
                pressedStyle.Selector = Selectors.Class(Selectors.Nesting(null), ":pressed");
                var pressedTransformSetter = new Setter();
                context.PushParent(pressedTransformSetter);
                pressedTransformSetter.Property = Visual.RenderTransformProperty;
                // scale(0.94) shrinks around the render transform origin; for example, a 100 by 40
                // button draws at 94 by 37.6 while pressed and returns to full size on release.
                pressedTransformSetter.Value = new TransformConverter().ConvertFrom((ITypeDescriptorContext)context, CultureInfo.InvariantCulture, "scale(0.94)");
                context.PopParent();
                pressedStyle.Add(pressedTransformSetter);
                context.PopParent();
                theme.Add(pressedStyle);

                var pressedBorderStyle = new Style();
                context.PushParent(pressedBorderStyle);
                // Same shape as the pointerover selector, switched on :pressed, so the border
                // brush changes together with the shrink.
                pressedBorderStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pressed")), typeof(Border)), "PART_MainBorder");
                pressedBorderStyle.Add(new Setter { Property = Border.BackgroundProperty, Value = new ImmutableSolidColorBrush(Colors.Transparent) });
                var pressedBorderSetter = new Setter();
                context.PushParent(pressedBorderSetter);
                pressedBorderSetter.Property = Border.BorderBrushProperty;
                var pressedResource = new DynamicResourceExtension("ButtonBorderBrushPressed");
                context.ProvideTargetProperty = XamlIlHelpers.DynamicResourceTargetProperty();
                var pressedValue = pressedResource.ProvideValue(context);
                context.ProvideTargetProperty = null;
                pressedBorderSetter.Value = pressedValue;
                context.PopParent();
                pressedBorderStyle.Add(pressedBorderSetter);
                context.PopParent();
                theme.Add(pressedBorderStyle);

                var disabledStyle = new Style();
                context.PushParent(disabledStyle);
                disabledStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":disabled")), typeof(Border)), "PART_MainBorder");
                // Opacity goes on the root border, so the content presenter inside fades with it;
                // 0.64 leaves the content visible but dimmed.
                disabledStyle.Add(new Setter { Property = Visual.OpacityProperty, Value = 0.64 });
                var disabledBorderSetter = new Setter();
                context.PushParent(disabledBorderSetter);
                disabledBorderSetter.Property = Border.BorderBrushProperty;
                // Disabled buttons take their border brush from a separate key.
                var disabledResource = new DynamicResourceExtension("ButtonBorderBrushDisabled");
                context.ProvideTargetProperty = XamlIlHelpers.DynamicResourceTargetProperty();
                var disabledValue = disabledResource.ProvideValue(context);
                context.ProvideTargetProperty = null;
                disabledBorderSetter.Value = disabledValue;
                context.PopParent();
                disabledStyle.Add(disabledBorderSetter);
                context.PopParent();
                theme.Add(disabledStyle);

                // Pops the theme pushed at the start, leaving the stack as the context received
                // it.
                context.PopParent();
                return theme;
            }

            private class MainBorderTemplateFactory
            {
                /// <summary>
                /// Runs each time a button is templated, with its own context and its own name
                /// scope registrations.
                /// </summary>
                public static object Build(IServiceProvider serviceProvider)
                {
                    var context = new XamlIlContext.Context<ResourceDictionary>(serviceProvider, new object[] { AppResources.Singleton }, "avares://GalnoNia/Styles/Controls/Button.axaml");
                    if (serviceProvider != null)
                    {
                        var rootProvider = serviceProvider.GetService(typeof(IRootObjectProvider));
                        if (rootProvider != null)
                        {
                            var root = ((IRootObjectProvider)rootProvider).RootObject;
                            context.RootObject = (ResourceDictionary)root;
                        }
                    }

                    // The border becomes the intermediate root before any child is created, so
                    // name registration and later lookups have a root to work against.
                    context.IntermediateRoot = new Border();
                    var mainBorder = (Border)context.IntermediateRoot;
                    // BeginInit here and at the presenter are closed in reverse order at the end,
                    // so the presenter finishes initialising inside the border's init.
                    mainBorder.BeginInit();
                    mainBorder.Name = "PART_MainBorder";
                    // Registering the name makes the border findable as a template part in the
                    // template's name scope.
                    context.AvaloniaNameScope.Register("PART_MainBorder", mainBorder);
                    // These template bindings make the border carry the button's background,
                    // border brush, thickness, corner radius and padding, so the theme setters
                    // take effect through it.
                    AvaloniaObjectExtensions.Bind(mainBorder, Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                    AvaloniaObjectExtensions.Bind(mainBorder, Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                    AvaloniaObjectExtensions.Bind(mainBorder, Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                    AvaloniaObjectExtensions.Bind(mainBorder, Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
                    AvaloniaObjectExtensions.Bind(mainBorder, Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());
                    // A shadow of zero offset and blur with a fully transparent colour means no
                    // visible shadow, set at Template priority so a style can still replace it.
                    mainBorder.SetValue<BoxShadows>(Border.BoxShadowProperty, BoxShadows.Parse("0 0 0 0 #00000000"), BindingPriority.Template);

                    var contentPresenter = new ContentPresenter();
                    contentPresenter.BeginInit();
                    // The presenter becomes the border's child before its own properties are set
                    // and before either EndInit runs.
                    mainBorder.Child = contentPresenter;
                    contentPresenter.Name = "PART_ContentPresenter";
                    context.AvaloniaNameScope.Register("PART_ContentPresenter", contentPresenter);
                    // The presenter's background, border and corner are transparent or zero so
                    // that only the border draws the button's chrome.
                    contentPresenter.SetValue<IBrush>(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent), BindingPriority.Template);
                    contentPresenter.SetValue<IBrush>(ContentPresenter.BorderBrushProperty, new ImmutableSolidColorBrush(Colors.Transparent), BindingPriority.Template);
                    contentPresenter.SetValue<Thickness>(ContentPresenter.BorderThicknessProperty, new Thickness(0.0, 0.0, 0.0, 0.0), BindingPriority.Template);
                    contentPresenter.SetValue<CornerRadius>(ContentPresenter.CornerRadiusProperty, new CornerRadius(0.0, 0.0, 0.0, 0.0), BindingPriority.Template);
                    // Content goes through the helper below, which binds when a binding exists and
                    // otherwise sets the value directly.
                    ContentPresenterSetters.SetContentBinding(contentPresenter, BindingPriority.Template, new TemplateBinding(ContentControl.ContentProperty).ProvideValue());
                    AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty).ProvideValue());
                    // Presenter padding stays 0 because the button's padding is already applied
                    // once by the border; for example, a padding of 8 insets the content by 8, not
                    // 16.
                    contentPresenter.SetValue<Thickness>(ContentPresenter.PaddingProperty, new Thickness(0.0, 0.0, 0.0, 0.0), BindingPriority.Template);
                    // With access keys recognised, string content such as "_Save" underlines S and
                    // marks it as the button's access key.
                    contentPresenter.SetValue<bool>(ContentPresenter.RecognizesAccessKeyProperty, true, BindingPriority.Template);
                    AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty).ProvideValue());
                    AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(ContentControl.VerticalContentAlignmentProperty).ProvideValue());
                    // The presenter ends initialisation before the border, matching the nested
                    // BeginInit order.
                    contentPresenter.EndInit();
                    mainBorder.EndInit();
                    return mainBorder;
                }

                private class ContentPresenterSetters
                {
                    /// <summary>
                    /// A non-null binding is bound to Content; otherwise Content is set to the null
                    /// value at the given priority.
                    /// </summary>
                    public static void SetContentBinding(ContentPresenter target, BindingPriority priority, IBinding binding)
                    {
                        if (binding != null)
                        {
                            AvaloniaObjectExtensions.Bind(target, ContentPresenter.ContentProperty, binding);
                            return;
                        }
                        target.SetValue<object>(ContentPresenter.ContentProperty, binding, priority);
                    }
                }
            }
        }
    }
}
#pragma warning restore 1591
