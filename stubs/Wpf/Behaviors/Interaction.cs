// Stands in for Microsoft.Xaml.Behaviors.Wpf's Interaction (Microsoft.Xaml.Behaviors), which is not served here.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/xaml/behaviors", "b")]

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Holds the attached <c>Interaction.Behaviors</c> collection. XAML reaches it through
/// <see cref="GetBehaviors"/>, which creates the collection on first use, so every element (and
/// every element a template creates) gets its own.
/// </summary>
public static class Interaction
{
    // Registered under another name so that XAML goes through GetBehaviors instead of setting
    // the property directly.
    private static readonly DependencyProperty BehaviorsProperty =
        DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

    public static BehaviorCollection GetBehaviors(DependencyObject obj)
    {
        if (obj.GetValue(BehaviorsProperty) is not BehaviorCollection behaviors)
        {
            behaviors = new BehaviorCollection(obj);
            obj.SetValue(BehaviorsProperty, behaviors);
        }

        return behaviors;
    }
}
