// Stand-in for Revit's API (Autodesk.Revit.DB): transforms and planes with real math. Revit can't be had here.
using System;

namespace Autodesk.Revit.DB
{
    public partial class Transform
    {
        private readonly XYZ[] basis = { XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ };

        public Transform(Transform source)
        {
            Origin = source.Origin;
            for (int i = 0; i < 3; i++) basis[i] = source.basis[i];
        }

        private Transform() { Origin = XYZ.Zero; }

        public static Transform Identity => new Transform();

        public XYZ Origin { get; set; }
        public XYZ BasisX { get => basis[0]; set => basis[0] = value; }
        public XYZ BasisY { get => basis[1]; set => basis[1] = value; }
        public XYZ BasisZ { get => basis[2]; set => basis[2] = value; }

        public XYZ get_Basis(int i) => basis[i];

        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => OfVector(p) + Origin;

        public Transform Multiply(Transform right)
        {
            var t = new Transform { Origin = OfPoint(right.Origin) };
            for (int i = 0; i < 3; i++) t.basis[i] = OfVector(right.basis[i]);
            return t;
        }

        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);

        public Transform Inverse
        {
            get
            {
                // rows of the inverse of the 3x3 basis matrix (columns BasisX, BasisY, BasisZ)
                XYZ a = BasisX, b = BasisY, c = BasisZ;
                double det = a.DotProduct(b.CrossProduct(c));
                if (Math.Abs(det) < 1e-12) throw new InvalidOperationException("The transform is not invertible.");
                XYZ r0 = b.CrossProduct(c) / det, r1 = c.CrossProduct(a) / det, r2 = a.CrossProduct(b) / det;
                var t = new Transform();
                t.basis[0] = new XYZ(r0.X, r1.X, r2.X);
                t.basis[1] = new XYZ(r0.Y, r1.Y, r2.Y);
                t.basis[2] = new XYZ(r0.Z, r1.Z, r2.Z);
                t.Origin = t.OfVector(Origin).Negate();
                return t;
            }
        }

        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ k = axis.Normalize();
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            // Rodrigues' rotation formula applied to each basis vector
            XYZ Rotate(XYZ v) => v * cos + k.CrossProduct(v) * sin + k * (k.DotProduct(v) * (1 - cos));
            var t = new Transform();
            for (int i = 0; i < 3; i++) t.basis[i] = Rotate(t.basis[i]);
            t.Origin = origin - t.OfVector(origin);
            return t;
        }
    }

    public partial class Plane
    {
        private Plane(XYZ normal, XYZ origin, XYZ xVec)
        {
            Normal = normal.Normalize();
            Origin = origin;
            XVec = xVec.Normalize();
        }

        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ helper = Math.Abs(n.X) < 0.9 ? XYZ.BasisX : XYZ.BasisY;
            return new Plane(n, origin, helper - n * helper.DotProduct(n));
        }
    }
}
