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
        /// Number of straight sides of the polygon that stands for the circle
        /// </summary>
        private const int Sides = 72;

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
            if (Radius <= 0 || Height <= 0)
            {
                return null;
            }

            return new Outline(Center - new XYZ(Radius, Radius, 0), Center + new XYZ(Radius, Radius, Height));
        }

        /// <summary>
        /// Solid of the cylinder (the circle as a polygon inscribed in it), or null if it has no volume
        /// </summary>
        public Solid CreateSolid(Document document)
        {
            if (Radius <= 0 || Height <= 0)
            {
                return null;
            }

            List<Curve> sides = new List<Curve>();
            for (int i = 0; i < Sides; i++)
            {
                sides.Add(Line.CreateBound(PointOnCircle(i), PointOnCircle(i + 1)));
            }

            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(sides) }, XYZ.BasisZ, Height);
        }

        private XYZ PointOnCircle(int i)
        {
            double angle = 2 * Math.PI * i / Sides;
            return Center + new XYZ(Radius * Math.Cos(angle), Radius * Math.Sin(angle), 0);
        }
    }
}
