/*
 * A DependencyObject with a double Minimum and Maximum, defaulting to 0.0 and 100.0, that XAML can
 * declare and bind to. Nothing here checks that Minimum stays at or below Maximum.
 */
using System.Windows;

namespace Presentation.WPF
{
    public class DoubleRange : DependencyObject
    {
        public static readonly DependencyProperty MinimumProperty
            = DependencyProperty.Register("Minimum", typeof(double), typeof(DoubleRange), new PropertyMetadata(0.0));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        public static readonly DependencyProperty MaximumProperty
           = DependencyProperty.Register("Maximum", typeof(double), typeof(DoubleRange), new PropertyMetadata(100.0));

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
    }
}
