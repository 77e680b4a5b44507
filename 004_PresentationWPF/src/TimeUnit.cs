/*
 * A DependencyObject with one bindable string Unit property, which starts as an empty string
 * rather than null.
 */
using System.Windows;

namespace Presentation.WPF
{
    public class TimeUnit : DependencyObject
    {
        public static readonly DependencyProperty UnitProperty
           = DependencyProperty.Register("Unit", typeof(string), typeof(TimeUnit), new PropertyMetadata(string.Empty));

        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }
    }
}
