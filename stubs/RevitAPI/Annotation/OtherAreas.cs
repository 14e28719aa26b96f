// Stand-in for Revit's API: the least of other areas' types that line styles, markers and dimensions call
// (arcs, view type and directions, transactions, the application's tolerance). The areas that own
// them may hold fuller ones: keep theirs at merge. Revit can't be had here.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>A circular arc: raw parameter is the angle from XDirection towards YDirection.</summary>
    public partial class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xAxis, XYZ yAxis, double startAngle, double endAngle)
        {
            Center = center; Radius = radius; XDirection = xAxis.Normalize(); YDirection = yAxis.Normalize();
            start = startAngle; end = endAngle; IsBound = true;
        }

        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ XDirection { get; }
        public XYZ YDirection { get; }
        public XYZ Normal => XDirection.CrossProduct(YDirection);

        protected override XYZ PointAt(double angle) => Center + XDirection * (Radius * Math.Cos(angle)) + YDirection * (Radius * Math.Sin(angle));

        public override double Length => Radius * Math.Abs(end - start);

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (radius <= 0 || endAngle <= startAngle) throw new ArgumentException("The radius or the angles are not valid.");
            return new Arc(center, radius, xAxis, yAxis, startAngle, endAngle);
        }

        /// <summary>The arc from end0 to end1 through pointOnArc.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0 - pointOnArc, b = end1 - pointOnArc, n = a.CrossProduct(b);
            if (n.GetLength() < 1e-9) throw new ArgumentException("The points lie on one line.");
            XYZ center = pointOnArc + (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(n) / (2 * n.DotProduct(n));
            XYZ x = (end0 - center).Normalize(), normal = n.Normalize();
            foreach (var z in new[] { normal, normal.Negate() })
            {
                XYZ y = z.CrossProduct(x);
                double Angle(XYZ p) { var v = p - center; var t = Math.Atan2(v.DotProduct(y), v.DotProduct(x)); return t < 0 ? t + 2 * Math.PI : t; }
                if (Angle(pointOnArc) < Angle(end1)) return new Arc(center, end0.DistanceTo(center), x, y, 0, Angle(end1));
            }
            throw new ArgumentException("The arc can't be made.");
        }

        public override System.Collections.Generic.IList<XYZ> Tessellate()
        {
            int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(end - start) / (Math.PI / 36)));
            var points = new System.Collections.Generic.List<XYZ>();
            for (int i = 0; i <= n; i++) points.Add(PointAt(start + (end - start) * i / n));
            return points;
        }
    }

    public enum ViewType { Undefined, FloorPlan, ThreeD, DraftingView }

    public partial class View
    {
        public ViewType ViewType { get; set; }
        public XYZ RightDirection { get; set; } = XYZ.BasisX;
        public XYZ UpDirection { get; set; } = XYZ.BasisY;
        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;
    }

    public partial class Document
    {
        private Autodesk.Revit.ApplicationServices.Application application;

        public Autodesk.Revit.ApplicationServices.Application Application => application ??= new Autodesk.Revit.ApplicationServices.Application();
    }

    public enum TransactionStatus { Uninitialized, Started, Committed, RolledBack }

    /// <summary>A transaction keeps its status; the stand-in keeps no undo record, so a roll-back undoes nothing.</summary>
    public partial class Transaction : IDisposable
    {
        private TransactionStatus status;

        public Transaction(Document document, string name) { }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started) throw new InvalidOperationException("The transaction has already started.");
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not started.");
            return status = TransactionStatus.Committed;
        }

        public void Dispose() { if (status == TransactionStatus.Started) status = TransactionStatus.RolledBack; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        /// <summary>The shortest curve Revit draws: 1/256 ft.</summary>
        public double ShortCurveTolerance => 1.0 / 256;
    }
}
