/*
 * Builds a rounded-rectangle clip geometry from bound width, height and CornerRadius, for one-way
 * multi-bindings.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Presentation.WPF.Themes.Valretor.StyleConverter
{
    public class BorderClipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other count or type of inputs yields UnsetValue, which makes the binding use its
            // fallback instead of a geometry.
            if (values.Length == 3 && values[0] is double && values[1] is double && values[2] is CornerRadius)
            {
                double width = (double)values[0];
                double height = (double)values[1];

                if (width < double.Epsilon || height < double.Epsilon)
                {
                    return Geometry.Empty;
                }

                CornerRadius cornerRadius = (CornerRadius)values[2];

                // Only TopLeft is used, for both radii and every corner: CornerRadius(4,8,8,8)
                // clips all corners at 4.
                RectangleGeometry rectangleGeometry = new(new Rect(0, 0, width, height), cornerRadius.TopLeft, cornerRadius.TopLeft);

                // Freezing makes the geometry immutable and shareable across threads.
                rectangleGeometry.Freeze();

                return rectangleGeometry;
            }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
