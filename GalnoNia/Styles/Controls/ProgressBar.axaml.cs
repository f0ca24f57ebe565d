/*
 * Builds the progress bar's control template tree in code. A root border takes its background,
 * border and corner settings from the templated control. It holds a panel that stacks a rotator
 * with an arc, a second arc, centered progress text and a hidden indicator. Each named part is
 * registered in the name scope taken from the service provider, or in a new scope when none is
 * given. The text comes from a multi-binding that passes five templated-parent values to a
 * converter looked up as a static resource.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace GalnoNia.Styles.Controls;

public partial class ProgressBarResources {
  private partial class ProgressBarTemplate {
    private class TemplateContent {
      /// <summary>
      /// Builds the visual tree of the progress bar template.
      /// </summary>
      public static object Build(IServiceProvider serviceProvider) {
        // When serviceProvider is null, the null-conditional call yields null and a fresh
        // NameScope is used, so the parts are registered only in that local scope.
        var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();

        var rootBorder = new Border { Name = "PART_RootBorder" };
        nameScope.Register("PART_RootBorder", rootBorder);
        rootBorder.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
        rootBorder.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
        rootBorder.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
        rootBorder.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));

        var rootPanel = new Panel { Name = "PART_RootPanel" };
        rootBorder.Child = rootPanel;
        nameScope.Register("PART_RootPanel", rootPanel);
        // The render transform starts as an identity ScaleTransform (scale 1 on both axes), so the
        // panel begins unscaled.
        rootPanel.SetValue(Visual.RenderTransformProperty, new ScaleTransform(), BindingPriority.Template);

        var rotator = new Rotator { Name = "PART_Rotator" };
        rootPanel.Children.Add(rotator);
        nameScope.Register("PART_Rotator", rotator);

        var animationArc = new Arc { Name = "PART_Animation" };
        // Only PART_Animation is a child of the rotator, while PART_Arc sits directly on the
        // panel, so the two arcs share the foreground stroke but not the rotator's transform.
        rotator.Children.Add(animationArc);
        nameScope.Register("PART_Animation", animationArc);
        animationArc.Bind(Shape.StrokeProperty, new TemplateBinding(TemplatedControl.ForegroundProperty));

        var arc = new Arc { Name = "PART_Arc" };
        rootPanel.Children.Add(arc);
        nameScope.Register("PART_Arc", arc);
        arc.Bind(Shape.StrokeProperty, new TemplateBinding(TemplatedControl.ForegroundProperty));

        var progressText = new Viewbox { Name = "PART_ProgressText" };
        rootPanel.Children.Add(progressText);
        nameScope.Register("PART_ProgressText", progressText);
        // The Viewbox scales its TextBlock to fit, and this caps that text area at 50 units high.
        progressText.SetValue(Layoutable.MaxHeightProperty, 50d, BindingPriority.Template);
        progressText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
        progressText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
        progressText.SetValue(Layoutable.MarginProperty, new Thickness(4d, 4d, 4d, 4d), BindingPriority.Template);
        progressText.Bind(Visual.IsVisibleProperty,
                          new TemplateBinding(Avalonia.Controls.ProgressBar.ShowProgressTextProperty));

        var textBlock = new TextBlock();
        progressText.Child = textBlock;

        // The converter is resolved once here, while the tree is built, through the same service
        // provider.
        var textBinding = new MultiBinding {
          Converter = (IMultiValueConverter)new StaticResourceExtension("StringFormatConverter")
              .ProvideValue(serviceProvider)
        };
        textBinding.Bindings.Add(new TemplateBinding(Avalonia.Controls.ProgressBar.ProgressTextFormatProperty));
        // The converter gets its values in the order they are added: format, value, percentage,
        // minimum, maximum. Value is read through a relative-source binding to the templated
        // parent, and the other four use template bindings.
        textBinding.Bindings.Add(new Binding(nameof(RangeBase.Value)) {
          RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
        });
        textBinding.Bindings.Add(new TemplateBinding(Avalonia.Controls.ProgressBar.PercentageProperty));
        textBinding.Bindings.Add(new TemplateBinding(RangeBase.MinimumProperty));
        textBinding.Bindings.Add(new TemplateBinding(RangeBase.MaximumProperty));
        textBlock.Bind(TextBlock.TextProperty, textBinding);

        var indicator = new Border { Name = "PART_Indicator" };
        rootPanel.Children.Add(indicator);
        nameScope.Register("PART_Indicator", indicator);
        // The indicator stays in the tree under its registered name but starts hidden, disabled
        // and without a background.
        indicator.SetValue(Visual.ClipToBoundsProperty, false, BindingPriority.Template);
        indicator.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
        indicator.SetValue(InputElement.IsEnabledProperty, false, BindingPriority.Template);
        indicator.SetValue(Border.BackgroundProperty, (IBrush?)null, BindingPriority.Template);

        // Only the root border is returned; the named parts are reached through the scope they
        // were registered in.
        return rootBorder;
      }
    }
  }
}
