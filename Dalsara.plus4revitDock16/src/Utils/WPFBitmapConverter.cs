/*
 * Turns a System.Drawing bitmap into a WPF BitmapImage. It encodes the bitmap as BMP into a memory
 * stream, then loads that stream as the image's source between BeginInit and EndInit.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// WPF Bitmap converter
    /// </summary>
    public static class WPFBitmapConverter
    {
        /// <summary>
        /// Converts System.Drawing.Bitmap to System.Windows.Media.Imaging.BitmapImage
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static BitmapImage Convert(System.Drawing.Bitmap bitmap)
        {
            BitmapImage bitmapImage = new BitmapImage();
            try
            {
                MemoryStream instream = new MemoryStream();

                bitmap.Save(instream, ImageFormat.Bmp);
                bitmapImage.BeginInit();
                // Save leaves the stream position at the end, so without this rewind the decoder
                // would start reading past the encoded data.
                instream.Seek(0, SeekOrigin.Begin);
                bitmapImage.StreamSource = instream;
                bitmapImage.EndInit();
            }
            catch { }

            // Any exception is caught and ignored, so the caller gets this same instance whether
            // or not loading completed.
            return bitmapImage;
        }

    }
}
