/*
 * A DependencyObject whose only member is the string Value property. When unset, it reads as an
 * empty string, not null.
 */
using System.Windows;

namespace Presentation.WPF
{
	public class Unit : DependencyObject
	{
		public static readonly DependencyProperty ValueProperty
			= DependencyProperty.Register("Value", typeof(string), typeof(Unit), new PropertyMetadata(string.Empty));

		public string Value
		{
			get { return (string)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
	}
}
