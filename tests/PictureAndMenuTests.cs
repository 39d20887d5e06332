/*
 * Checks CombineBitmaps.CombineBitmap and ColorsStrMenu.SetWhiteColor using temporary PNGs and
 * menu items built inside the tests. writePng saves a single-colour image of the given size under
 * a random name in the temp folder and returns its path, which the caller deletes.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace GasDispenserStationTelemetric.Tests
{
    public class PictureAndMenuTests
    {
        private static string writePng(int width, int height, Color color)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(color);
                }
                bitmap.Save(file, ImageFormat.Png);
            }
            return file;
        }

        [Fact]
        public void CombineBitmap_JoinsLeftToRightTopAligned()
        {
            string first = writePng(100, 50, Color.Red);
            string second = writePng(200, 80, Color.Blue);

            using (Bitmap bitmap = CombineBitmaps.CombineBitmap(new[] { first, second }))
            {
                // Widths add up to 100 + 200 = 300 and the height is the larger of the two, 80.
                Assert.Equal(new Size(300, 80), bitmap.Size);
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(99, 49).ToArgb());
                // The point (50, 60) lies below the 50-pixel-high red image, where the result
                // stays fully transparent.
                Assert.Equal(0, bitmap.GetPixel(50, 60).A);
                // The blue image starts at x = 100, right after the red one, and reaches the
                // bottom row.
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(100, 79).ToArgb());
            }
            File.Delete(first);
            File.Delete(second);
        }

        [Fact]
        public void SetWhiteColor_WhitensNestedSubmenus()
        {
            ToolStripMenuItem nested = new ToolStripMenuItem("nested");
            // The nesting goes menu, then sub, then nested, so the last assert shows that
            // whitening reaches two levels down.
            ToolStripMenuItem menu = new ToolStripMenuItem("menu", null, new ToolStripMenuItem("sub", null, nested));

            new ColorsStrMenu().SetWhiteColor(menu);

            Assert.Equal(Color.White, menu.ForeColor);
            Assert.Equal(Color.White, nested.ForeColor);
        }
    }
}
