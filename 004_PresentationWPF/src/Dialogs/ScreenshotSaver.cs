using System;
using Presentation.ViewModel.ViewModels;
using System.Windows;

namespace Presentation.WPF.Dialogs
{
    /// <summary>
    /// This class is coupled with ImageFileSaver which allows to save images through dialog boxes
    /// It only works with WPF UIElement, whose control base is FrameworkElement
    /// </summary>
    class ScreenshotSaver : IScreenshotSaver
    {
        /// <summary>
        /// Any other object type is rejected in SaveScreenshotFrom with an ArgumentException.
        /// </summary>
        private readonly Screenshotter screenshotter; // can save any WPF UIElement
        private readonly ImageFileSaver fileSaver; // Save through a dialog box asking for a path
        public ScreenshotSaver(Screenshotter screenshotter, ImageFileSaver fileSaver)
        {
            this.screenshotter = screenshotter ?? throw new ArgumentNullException(nameof(screenshotter));
            this.fileSaver = fileSaver ?? throw new ArgumentNullException(nameof(fileSaver));
        }

        /// <summary>
        /// The image-saving result, including a cancel, is ignored, so callers cannot tell whether
        /// a file was written.
        /// </summary>
        public void SaveScreenshotFrom(object elementUI, string fileName)
        {
            if (elementUI is FrameworkElement frameworkElement)
            {
                var bitmap = screenshotter.GetScreenshotFrom(frameworkElement);
                fileSaver.SaveImageToFile(bitmap, fileName);
            }
            else
                throw new ArgumentException(nameof(elementUI) + " is not a " + nameof(FrameworkElement), nameof(elementUI));
        }
    }
}
