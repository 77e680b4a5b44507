using System.Windows;
using System.Windows.Controls;

namespace Presentation.WPF.Themes.Valretor.Controls;

/// <summary>
/// Represents a custom rounded button control that displays an image and text side by side.
/// </summary>
/// <remarks>
/// This control extends the base Button functionality by combining visual and textual elements.
/// It features customizable corner radius, image spacing, and provides default styling capabilities
/// through resource dictionaries.
/// </remarks>
/// <example>
/// <code>
/// &lt;ImageTextRoundedButton Text="Click Me" 
///                           ImageSource="icon.png" 
///                           CornerRadius="15"
///                           Spacing="10"/&gt;
/// </code>
/// </example>
public class ImageTextRoundedButton : Button
{
    /// <summary>The dependency property for the corner radius of the button.</summary>
    public static readonly DependencyProperty CornerRadiusProperty = 
        DependencyProperty.Register(nameof(CornerRadius), typeof(double), typeof(ImageTextRoundedButton), new PropertyMetadata(25d));
    /// <summary>The dependency property for the image source of the button.</summary>
    public static readonly DependencyProperty ImageSourceProperty = 
        DependencyProperty.Register(nameof(ImageSource), typeof(string), typeof(ImageTextRoundedButton));
    /// <summary>The dependency property for the image style of the button.</summary>
    public static readonly DependencyProperty ImageStyleProperty = 
        DependencyProperty.Register(nameof(ImageStyle), typeof(Style), typeof(ImageTextRoundedButton));
    /// <summary>The dependency property for the spacing around the button content.</summary>
    public static readonly DependencyProperty SpacingProperty = 
        DependencyProperty.Register(nameof(Spacing), typeof(Thickness), typeof(ImageTextRoundedButton),
            new PropertyMetadata(new Thickness(5)));
    /// <summary>The dependency property for the text content of the button.</summary>
    public static readonly DependencyProperty TextProperty = 
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(ImageTextRoundedButton));
    /// <summary>The dependency property for the text style of the button.</summary>
    public static readonly DependencyProperty TextStyleProperty = 
        DependencyProperty.Register(nameof(TextStyle), typeof(Style), typeof(ImageTextRoundedButton));

    /// <summary>Gets or sets the corner radius of the button.</summary>
    public double CornerRadius
    {
        // Keep these wrappers to plain GetValue/SetValue calls, because XAML and bindings set the
        // dependency property directly and never run code added here. CornerRadius is one double,
        // so every corner shares the same radius (25 by default).
        get => (double)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    /// <summary>Gets or sets the image source of the button.</summary>
    public string ImageSource
    {
        // The image is held as a string path, so this class loads no image; the control template
        // has to bind it to something that accepts a path.
        get => (string)GetValue(ImageSourceProperty);
        set => SetValue(ImageSourceProperty, value);
    }

    /// <summary>Gets or sets the image style of the button.</summary>
    public Style ImageStyle
    {
        get => (Style)GetValue(ImageStyleProperty);
        set => SetValue(ImageStyleProperty, value);
    }

    /// <summary>Gets or sets the spacing around the button content.</summary>
    public Thickness Spacing
    {
        // The default of 5 applies to all four sides.
        get => (Thickness)GetValue(SpacingProperty);
        set => SetValue(SpacingProperty, value);
    }

    /// <summary>Gets or sets the text content of the button.</summary>
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>Gets or sets the text style of the button.</summary>
    public Style TextStyle
    {
        get => (Style)GetValue(TextStyleProperty);
        set => SetValue(TextStyleProperty, value);
    }

    /// <summary>
    /// Runs once per type, before any instance is created.
    /// </summary>
    static ImageTextRoundedButton()
    {
        // Without this the button keeps Button's default style, and Text, ImageSource,
        // CornerRadius and Spacing have no template to show them. A style keyed by this type must
        // exist in the theme resources.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageTextRoundedButton), new FrameworkPropertyMetadata(typeof(ImageTextRoundedButton)));
    }
}
