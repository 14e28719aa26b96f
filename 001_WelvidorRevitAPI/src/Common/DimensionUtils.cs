/*
 * Turns a connector profile and a justification into a signed offset equal to half the profile
 * size. Round profiles use the diameter. Other profiles use the width for horizontal justification
 * and the height for vertical justification.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Common
{
    public class DimensionUtils
    {
        /// <summary>
        /// Рассчитывает смещение оси
        /// </summary>
        public static double CalculateOffsetByJustification(DimensionData dimensionData, HorizontalJustification horizontalJustification)
        {
            double offset = 0;
            int sign = 0;  //Sign of offset
            // Left gives -1 and Right gives +1. Any other justification, such as Center, leaves
            // the sign at 0, so the result is 0 whatever the size.
            if (horizontalJustification == HorizontalJustification.Left)
                sign = -1;  //Left
            else if (horizontalJustification == HorizontalJustification.Right)
                sign = 1;  //Right
            if (dimensionData.Shape == ConnectorProfileType.Round)
            {
                offset = dimensionData.Diameter;
            }
            else
            {
                offset = dimensionData.Width;
            }
            // The sign is applied before halving: a rectangular width of 0.6 with Right gives 0.6
            // * 1 / 2 = 0.3, and with Left it gives -0.3.
            offset *= sign;
            offset /= 2;
            return offset;
        }

        /// <summary>
        /// Рассчитывает смещение смещение точки вставки семейства при выравнивании воздуховода
        /// </summary>
        public static double CalculateOffsetByJustification(DimensionData dimensionData, VerticalJustification verticalJustification)
        {
            var offset = 0.0;
            var sign = 0;  //Sign of offset
            // The signs run the other way from the horizontal overload: Bottom gives +1, Top gives
            // -1, and any other value, such as Middle, gives 0.
            if (verticalJustification == VerticalJustification.Bottom)
                sign = 1; //Bottom
            else if (verticalJustification == VerticalJustification.Top)
                sign = -1;  //Top
            // Every non-round profile falls to the default branch and uses Height; a round
            // diameter of 0.5 with Top gives -0.25.
            switch (dimensionData.Shape)
            {
                case ConnectorProfileType.Round:
                    offset = dimensionData.Diameter;
                    break;
                default:
                    offset = dimensionData.Height;
                    break;
            }
            offset *= sign;
            offset /= 2;
            return offset;
        }
    }
}
