/*
 * Converts a Revit Rectangle from physical screen pixels to 96-DPI logical units by dividing each
 * edge by the screen's horizontal DPI factor, returning a new Rectangle built from the input.
 */
using Autodesk.Revit.DB;
using System;
using System.Drawing;

namespace Welvidor.RevitAPI.Geometry
{
    public static class RectangleExtension
    {
        public static Autodesk.Revit.DB.Rectangle GetScaledRectangle(this Autodesk.Revit.DB.Rectangle rectangle)
        {
            if (rectangle == null)
            {
                throw new ArgumentNullException(nameof(rectangle));
            }

            //https://stackoverflow.com/questions/1119046/net-2-0-form-controls-with-windows-dpi
            Autodesk.Revit.DB.Rectangle result = new Autodesk.Revit.DB.Rectangle(rectangle);
            Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
            float scaling = 1;

            if (graphics != null)
            {
                // DpiX / 96 is the scaling factor: at 144 DPI it is 1.5, so a Top of 300 becomes
                // 200; at 96 DPI the values are unchanged.
                scaling = graphics.DpiX / 96;

                result.Top = Convert.ToInt32(result.Top / scaling);
                result.Bottom = Convert.ToInt32(result.Bottom / scaling);
                result.Left = Convert.ToInt32(result.Left / scaling);
                result.Right = Convert.ToInt32(result.Right / scaling);
                graphics.Dispose();
            }

            return result;
        }
    }
}
