/*
 * A DependencyObject with a TimeSpan Minimum and Maximum that XAML can declare and bind to. Both
 * default to TimeSpan.Zero, so an unset range runs from zero to zero.
 */
using System;
using System.Windows;

namespace Presentation.WPF
{
    public class TimeSpanRange : DependencyObject
    {
        /// <summary>
        /// The default must be a TimeSpan; a plain number would not match the registered type.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty
            = DependencyProperty.Register("Minimum", typeof(TimeSpan), typeof(TimeSpanRange), new PropertyMetadata(TimeSpan.Zero));

        public TimeSpan Minimum
        {
            get { return (TimeSpan)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        public static readonly DependencyProperty MaximumProperty
           = DependencyProperty.Register("Maximum", typeof(TimeSpan), typeof(TimeSpanRange), new PropertyMetadata(TimeSpan.Zero));

        public TimeSpan Maximum
        {
            get { return (TimeSpan)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
    }
}
