/*
 * A DependencyObject with an integer Minimum and Maximum that XAML can declare and bind to. An
 * unset range reads as 0 to 100, and the two bounds are not checked against each other.
 */
using System.Windows;

namespace Presentation.WPF
{
    public class IntegerRange : DependencyObject
    {
        public static readonly DependencyProperty MinimumProperty
            = DependencyProperty.Register("Minimum", typeof(int), typeof(IntegerRange), new PropertyMetadata(0));

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        public static readonly DependencyProperty MaximumProperty
           = DependencyProperty.Register("Maximum", typeof(int), typeof(IntegerRange), new PropertyMetadata(100));

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
    }
}
