/*
 * Captures a WPF FrameworkElement as a System.Drawing Bitmap. The element's bounds are measured
 * and a 96 DPI RenderTargetBitmap is sized to them. The element is painted into that bitmap
 * through a VisualBrush on a DrawingVisual, and the result is encoded as BMP in memory and
 * reloaded as a GDI+ bitmap. The element's ClipToBounds is set to true and left that way after the
 * capture.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Presentation.WPF.Dialogs
{
    public class Screenshotter
    {
        public Bitmap GetScreenshotFrom(FrameworkElement frameworkElement)
        {
            // At 96 DPI one WPF device-independent unit maps to one pixel, so the element's layout
            // size becomes the bitmap's pixel size.
            int DpiChoosen = 96; // DPI of image

            frameworkElement.ClipToBounds = true; // Really important for ScrollViewers
            
            // Get actual dimension of the framework element
            GetFrameworkElementSize(frameworkElement, out double XLeft, out double XRight, out double YTop, out double YBottom);

            // Create bitmap to build from the framework element
            RenderTargetBitmap renderBitmap = CreateABitmapSource(DpiChoosen, XRight, YBottom);

            // Get visual image from framesource
            DrawingVisual drawingVisual = GetFrameworkElementDrawn(frameworkElement, XLeft, XRight, YTop, YBottom);

            // Get bitmaps from visual
            renderBitmap.Render(drawingVisual);
            return GetBitmapFromSource(renderBitmap);
        }

        /// <summary>
        /// The area starts at the origin of the descendant bounds and spans the element's rendered
        /// size; for bounds at X 10 and a width of 200, XLeft is 10 and XRight 210.
        /// </summary>
        private static void GetFrameworkElementSize(FrameworkElement frameworkElement, out double XLeft, out double XRight, out double YTop, out double YBottom)
        {
            Rect frameworkElementSize = VisualTreeHelper.GetDescendantBounds(frameworkElement);
            double ActualWidthPanel = frameworkElement.RenderSize.Width;
            double ActualWHeightPanel = frameworkElement.RenderSize.Height;
            XLeft = frameworkElementSize.X;
            XRight = XLeft + ActualWidthPanel;
            YTop = frameworkElementSize.Y;
            YBottom = YTop + ActualWHeightPanel;
        }

        private static RenderTargetBitmap CreateABitmapSource(int dpiChoosen, double XRight, double YBottom)
        {
            // The right and bottom edges, not the width and height, set the pixel size, rounded
            // away from zero: a YBottom of 150.5 gives 151 rows.
            return new RenderTargetBitmap((int)Math.Round(XRight, MidpointRounding.AwayFromZero),
                                                                (int)Math.Round(YBottom, MidpointRounding.AwayFromZero),
                                                                dpiChoosen,
                                                                dpiChoosen,
                                                                PixelFormats.Default);
        }

        private static DrawingVisual GetFrameworkElementDrawn(FrameworkElement frameworkElement, double XLeft, double XRight, double YTop, double YBottom)
        {
            var drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                var brushFromSource = new VisualBrush(frameworkElement);
                var rectangle = new Rect(new System.Windows.Point(XLeft, YTop), new System.Windows.Point(XRight, YBottom));
                drawingContext.DrawRectangle(brushFromSource, null, rectangle);
            }
            return drawingVisual;
        }

        public static Bitmap GetBitmapFromSource(BitmapSource bitmapsource)
        {
            Bitmap bitmap;
            using (var outStream = new MemoryStream())
            {
                // BMP encoding is lossless, so the pixels pass unchanged to the GDI+ bitmap.
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                bitmap = new System.Drawing.Bitmap(outStream); // Will keep the opening of the stream
            }
            return bitmap;
        }
    }
}
