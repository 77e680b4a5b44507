using System.Windows;
using System.Windows.Controls;

namespace Presentation.WPF.Themes.Valretor.Controls;

/// <summary>
/// A content control whose default template, looked up by this type as its style key, lays out an
/// image and a text with separately styled parts.
/// </summary>
public class IamgeTextBlockControl : ContentControl
{
    // Using a DependencyProperty as the backing store for ImageSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ImageSourceProperty =
        DependencyProperty.Register(nameof(ImageSource), typeof(string), typeof(IamgeTextBlockControl));

    // Using a DependencyProperty as the backing store for ImageStyle.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ImageStyleProperty =
        DependencyProperty.Register(nameof(ImageStyle), typeof(Style), typeof(IamgeTextBlockControl));

    // Using a DependencyProperty as the backing store for Spacing.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty SpacingProperty =
        DependencyProperty.Register(nameof(Spacing), typeof(Thickness), typeof(IamgeTextBlockControl), new PropertyMetadata(new Thickness(5)));

    // Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(IamgeTextBlockControl));

    // Using a DependencyProperty as the backing store for TextStyle.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty TextStyleProperty =
        DependencyProperty.Register(nameof(TextStyle), typeof(Style), typeof(IamgeTextBlockControl));

    /// <summary>
    /// The image source is held as a string, so the template has to turn it into an image source
    /// itself.
    /// </summary>
    public string ImageSource
    {
        get => (string)GetValue(ImageSourceProperty);
        set => SetValue(ImageSourceProperty, value);
    }

    public Style ImageStyle
    {
        get => (Style)GetValue(ImageStyleProperty);
        set => SetValue(ImageStyleProperty, value);
    }

    public Thickness Spacing
    {
        get => (Thickness)GetValue(SpacingProperty);
        set => SetValue(SpacingProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public Style TextStyle
    {
        get => (Style)GetValue(TextStyleProperty);
        set => SetValue(TextStyleProperty, value);
    }

    /// <summary>
    /// Without this override the control would use the ContentControl template and ignore the
    /// image, text and spacing properties.
    /// </summary>
    static IamgeTextBlockControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(IamgeTextBlockControl), new FrameworkPropertyMetadata(typeof(IamgeTextBlockControl)));
    }
}
