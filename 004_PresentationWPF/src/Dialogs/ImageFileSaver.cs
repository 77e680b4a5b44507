/*
 * Asks the user for a PNG file path through a save dialog and writes a bitmap there in PNG format.
 * SaveImageToFile returns false when the dialog is cancelled and true after writing.
 */
using Common.Logging;
using Microsoft.Win32;
using Presentation.ViewModel.Languages;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Presentation.WPF.Dialogs
{
    public class ImageFileSaver
    {
        private const string PNGExtension = ".png";

        public bool SaveImageToFile(Bitmap image, string fileName)
        {
            string ImageFileName = GetImageFileName(fileName);
            if (ImageFileName == null)
            {
                Log.Trace("user cancel image saving", "");
                return false;
            }

            // The name is forced to end in .png, so a typed "shot" is saved as "shot.png".
            if (!ImageFileName.EndsWith(PNGExtension))
                ImageFileName += PNGExtension;
            
            Log.Trace("Saving image '" + ImageFileName + "'", "");
            SaveImage(image, ImageFileName);
            Log.Trace("Image saved", "");
            return true;
        }

        private string? GetImageFileName(string fileName)
        {
            Log.Trace($"Open a save file dialog allowing user to save a file", "");
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Title = Resources.SaveFileAs,
                FileName = fileName,
                Filter = Resources.PNGFiles + " (*.png)|*.png"
            };

            if (saveFileDialog.ShowDialog() == false)
                return null;

            string imageFileName = saveFileDialog.FileName;
            return imageFileName;
        }

        private static void SaveImage(Bitmap image, string filePath)
        {
            // A copy of the bitmap is saved and disposed here; the passed image is left undisposed
            // and stays with the caller.
            using (Bitmap imageToSave = new Bitmap(image))
            {
                imageToSave.Save(filePath, ImageFormat.Png);
            }
        }
    }
}
