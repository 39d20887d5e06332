/*
 * Places image files side by side in one new bitmap. Every file is loaded first to sum the widths
 * and find the tallest height. Each image is then drawn left to right against the top edge. For
 * example, 100x50 and 30x80 give a 130x80 canvas with the second image at x=100, and the area
 * below the shorter image stays transparent. The caller owns the returned bitmap, while the loaded
 * sources are disposed in finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GasDispenserStationTelemetric
{
    class CombineBitmaps
    {
        public static Bitmap CombineBitmap(IEnumerable<string> files)
        {
            List<Bitmap> images = new List<Bitmap>();
            Bitmap bitmap = null;
            try
            {
                int width = 0;
                int height = 0;
                foreach (string file in files)
                {
                    Bitmap image = new Bitmap(file);
                    width += image.Width;
                    height = image.Height > height ? image.Height : height;
                    images.Add(image);
                }
                // With no files, width and height stay 0, and the Bitmap constructor throws
                // ArgumentException, which is rethrown.
                bitmap = new Bitmap(width, height);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Transparent);
                    int offset = 0;
                    foreach (Bitmap item in images)
                    {
                        graphics.DrawImage(item, new Rectangle(offset, 0, item.Width, item.Height));
                        offset += item.Width;
                    }
                }
                return bitmap;
            }
            catch (Exception)
            {
                // The canvas is non-null only if the failure came after it was created.
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
                throw;
            }
            finally
            {
                foreach (Bitmap item in images)
                {
                    item.Dispose();
                }
            }
        }
    }
}
