using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Documents;
using Common.Logging;

namespace Presentation.WPF.Views
{
    /// <summary>
    /// One-way converter from a stream of UTF-8 text (the licence agreement) to a FlowDocument for
    /// RichTextBoxHelper.BoundDocument. ConvertBack always throws, so use it only in OneWay bindings.
    /// </summary>
    public class StreamToFlowDocumentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Stream stream)
            {
                try
                {
                    // The stream stays open and is rewound, so converting it again shows the same text.
                    if (stream.CanSeek)
                    {
                        stream.Position = 0;
                    }

                    using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8, true, 1024, leaveOpen: true))
                    {
                        return new FlowDocument(new Paragraph(new Run(reader.ReadToEnd())));
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning($"Error while converting stream to document: {ex.Message}.");
                    return null;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
