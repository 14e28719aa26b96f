using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Geometry
{
    using Document = Autodesk.Revit.DB.Document;

    /// <summary>
    /// Vertical search cylinder: a circle in plan raised over a height
    /// </summary>
    public class Cylinder
    {
        /// <summary>
        /// Vertical search cylinder with the circle's centre at its bottom
        /// </summary>
        public Cylinder(XYZ center, double radius, double height)
        {
            Center = center;
            Radius = radius;
            Height = height;
        }

        /// <summary>
        /// Centre of the bottom circle
        /// </summary>
        public XYZ Center { get; }

        /// <summary>
        /// Radius of the search circle
        /// </summary>
        public double Radius { get; }

        /// <summary>
        /// Height of the cylinder
        /// </summary>
        public double Height { get; }

        /// <summary>
        /// Outline around the cylinder, or null if it has no volume
        /// </summary>
        public Outline CreateOutline(Document document)
        {
            // Zero or negative radius or height gives null instead of a degenerate shape.
            if (Radius <= 0 || Height <= 0)
            {
                return null;
            }

            // The outline is the square prism around the circle, so its corners lie outside the
            // cylinder. Centre (0,0,0), r 2, h 3 gives (-2,-2,0) to (2,2,3).
            return new Outline(Center - new XYZ(Radius, Radius, 0), Center + new XYZ(Radius, Radius, Height));
        }

        /// <summary>
        /// Solid of the cylinder, or null if it has no volume
        /// </summary>
        public Solid CreateSolid(Document document)
        {
            if (Radius <= 0 || Height <= 0)
            {
                return null;
            }

            // A full circle in a horizontal plane at Center.Z, extruded up along Z, so the
            // cylinder is always vertical.
            Curve circle = Arc.Create(Center, Radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(new List<Curve> { circle }) }, XYZ.BasisZ, Height);
        }
    }
}
