/*
 * Defines four attached properties that button styles or templates can set and read: a corner
 * radius that defaults to 0.0, and hover, pressed and disabled background brushes that default to
 * null. The class only stores these values. Any visual effect comes from XAML that binds to them,
 * because none of the registrations has a change callback.
 */
using System.Windows;
using System.Windows.Media;

namespace Presentation.WPF
{
	public static class ButtonExtensions
	{
		#region CornerRadius attached property

		/// <summary>
		/// Registered as double, so XAML must supply a number. The static Get/Set pair is what lets
		/// XAML use the attached property.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.RegisterAttached("CornerRadius", typeof(double), typeof(ButtonExtensions), new PropertyMetadata(0.0));

		public static void SetCornerRadius(UIElement element, double value)
		{
			element.SetValue(CornerRadiusProperty, value);
		}

		public static double GetCornerRadius(UIElement element)
		{
			// An unset element reads back 0.0 because the default is a double; an int default such
			// as 0 would make this cast throw.
			return (double)element.GetValue(CornerRadiusProperty);
		}

		#endregion

		#region HoverBackground attached property

		/// <summary>
		/// A null default means no hover brush until a style sets one.
		/// </summary>
		public static readonly DependencyProperty HoverBackgroundProperty =
			DependencyProperty.RegisterAttached("HoverBackground", typeof(Brush), typeof(ButtonExtensions), new PropertyMetadata(null));

		public static void SetHoverBackground(UIElement element, Brush value)
		{
			element.SetValue(HoverBackgroundProperty, value);
		}

		public static Brush GetHoverBackground(UIElement element)
		{
			return (Brush)element.GetValue(HoverBackgroundProperty);
		}

		#endregion

		#region PressedBackground attached property

		public static readonly DependencyProperty PressedBackgroundProperty =
			DependencyProperty.RegisterAttached("PressedBackground", typeof(Brush), typeof(ButtonExtensions), new PropertyMetadata(null));

		public static void SetPressedBackground(UIElement element, Brush value)
		{
			element.SetValue(PressedBackgroundProperty, value);
		}

		public static Brush GetPressedBackground(UIElement element)
		{
			return (Brush)element.GetValue(PressedBackgroundProperty);
		}

		#endregion

		#region DisabledBackground attached property

		public static readonly DependencyProperty DisabledBackgroundProperty =
			DependencyProperty.RegisterAttached("DisabledBackground", typeof(Brush), typeof(ButtonExtensions), new PropertyMetadata(null));

		public static void SetDisabledBackground(UIElement element, Brush value)
		{
			element.SetValue(DisabledBackgroundProperty, value);
		}

		public static Brush GetDisabledBackground(UIElement element)
		{
			return (Brush)element.GetValue(DisabledBackgroundProperty);
		}

		#endregion
	}
}
