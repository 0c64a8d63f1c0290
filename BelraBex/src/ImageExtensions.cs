/*
 * Saves an image in BMP format into a memory stream and returns those bytes as a base-64 string;
 * SearchUndesirables prefixes the result with a bitmap data-URI header.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace BelraBex
{
    public static class ImageExtensions
    {
        /// <summary>The image as a bitmap file, in base 64.</summary>
        public static string ToBase64String(this Image pImage)
        {
            using (MemoryStream _stream = new MemoryStream())
            {
                pImage.Save(_stream, ImageFormat.Bmp);
                return Convert.ToBase64String(_stream.ToArray());
            }
        }
    }
}
