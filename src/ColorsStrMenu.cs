/*
 * Supplies a custom colour scheme for WinForms menus by overriding ProfessionalColorTable
 * properties, so a ToolStripProfessionalRenderer built on an instance paints hovered and pressed
 * items with a dark-to-light blue gradient and the drop-down, image margin, borders and check
 * backgrounds in greens. SetWhiteColor is called separately to turn menu text white, since these
 * overrides set only backgrounds and borders.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GasDispenserStationTelemetric
{
    class ColorsStrMenu : ProfessionalColorTable
    {
        /// <summary>
        /// The hover gradient runs from this dark blue to the lighter blue of
        /// MenuItemSelectedGradientEnd; the pressed gradient below reuses the same two colours.
        /// </summary>
        public override Color MenuItemSelectedGradientBegin
        {
            get { return Color.FromArgb(0, 64, 136); }
        }

        public override Color MenuItemSelectedGradientEnd
        {
            get { return Color.FromArgb(51, 153, 255); }
        }

        public override Color ToolStripDropDownBackground
        {
            get { return Color.FromArgb(113, 157, 39); }
        }

        public override Color MenuItemPressedGradientBegin
        {
            get { return Color.FromArgb(0, 64, 136); }
        }

        public override Color MenuItemPressedGradientMiddle
        {
            get { return Color.FromArgb(51, 153, 255); }
        }

        public override Color MenuItemPressedGradientEnd
        {
            get { return Color.FromArgb(51, 153, 255); }
        }

        /// <summary>
        /// The image margin shades from dark green to (113, 157, 39), the same colour as
        /// ToolStripDropDownBackground, so the margin's edge blends into the drop-down.
        /// </summary>
        public override Color ImageMarginGradientBegin
        {
            get { return Color.FromArgb(61, 84, 21); }
        }

        public override Color ImageMarginGradientMiddle
        {
            get { return Color.FromArgb(96, 134, 33); }
        }

        public override Color ImageMarginGradientEnd
        {
            get { return Color.FromArgb(113, 157, 39); }
        }

        public override Color MenuItemSelected
        {
            get { return Color.FromArgb(96, 134, 33); }
        }

        public override Color MenuItemBorder
        {
            get { return Color.FromArgb(96, 134, 33); }
        }

        public override Color MenuBorder
        {
            get { return Color.FromArgb(96, 134, 33); }
        }

        public override Color CheckBackground
        {
            get { return Color.FromArgb(96, 134, 33); }
        }

        public override Color CheckSelectedBackground
        {
            get { return Color.FromArgb(96, 134, 33); }
        }

        public override Color ButtonSelectedBorder
        {
            get { return Color.FromArgb(96, 134, 33); }
        }

        /// <summary>
        /// Recurses through the whole submenu tree, so nested levels turn white too.
        /// </summary>
        public void SetWhiteColor(ToolStripMenuItem item)
        {
            item.ForeColor = Color.White;
            // The foreach casts each drop-down entry to ToolStripMenuItem, so every entry must be
            // one; any other item type throws InvalidCastException.
            foreach (ToolStripMenuItem subItem in item.DropDownItems)
            {
                SetWhiteColor(subItem);
            }
        }
    }
}
