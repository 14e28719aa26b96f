using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

using Welvidor.RevitAPI.Geometry;

using Math = System.Math;

namespace Welvidor.RevitAPI.Annotation
{
    /// <summary>
    /// Represents a dimension instance in a Revit document.
    /// This class implements IDisposable pattern for proper resource
    /// management.
    /// </summary>
    public class DimensionInstance : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="DimensionInstance"/> class.
        /// </summary>
        /// <param name="doc">The document to associate with the dimension.
        /// </param>
        /// <param name="pt1">The first point for the dimension.</param>
        /// <param name="pt2">The second point for the dimension.</param>
        public DimensionInstance(Autodesk.Revit.DB.Document doc, XYZ pt1, XYZ pt2)
        {
            Point1 = pt1;
            Point2 = pt2;
            Document = doc;

            Created = false;
        }

        /// <summary>
        /// Gets the document associated with this dimension.
        /// </summary>
        public Autodesk.Revit.DB.Document Document { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the dimension has been created.
        /// </summary>
        public bool Created { get; private set; }

        /// <summary>
        /// Gets the first point of the dimension.
        /// </summary>
        public XYZ Point1 { get; private set; }

        /// <summary>
        /// Gets the second point of the dimension.
        /// </summary>
        public XYZ Point2 { get; private set; }

        /// <summary>
        /// Gets the dimension element.
        /// </summary>
        public Dimension Dimension { get; private set; }

        /// <summary>
        /// Deletes the dimension and its deletable referenced elements
        /// from the document.
        /// </summary>
        public void Dispose()
        {
            // Captured before deletion because the dimension's references can no longer be read
            // once it is deleted.
            List<Reference> references = null;

            // A failure to read the references is swallowed, so the dimension is still deleted and
            // only the cleanup of referenced elements is skipped.
            try
            {
                if (Dimension?.IsValidObject == true)
                {
                    references = Dimension.References.Cast<Reference>().ToList();
                }
            }
            catch (Exception)
            {
            }

            // Dimension is cleared after deletion, so a second Dispose finds nothing to delete.
            if (Dimension?.IsValidObject == true
                && DocumentValidation.CanDeleteElement(
                    Document,
                    Dimension.Id))
            {
                _ = Document.Delete(Dimension.Id);
                Dimension = null;
            }

            if (null != references)
            {
                // This deletes the elements the dimension measured, not just the dimension. Null
                // and read-only references and invalid ids are skipped, and each element is
                // deleted only if the document allows it.
                references
                    .Where(r => r is object
                        && !r.IsReadOnly
                        && r.ElementId != ElementId.InvalidElementId)
                    .ToList()
                    .ForEach(r =>
                    {
                        if (DocumentValidation.CanDeleteElement(Document, r.ElementId))
                        {
                            _ = Document.Delete(r.ElementId);
                        }
                    });
            }
        }

        /// <summary>
        /// Removes the dimension from the document.
        /// </summary>
        public void Remove()
        {
            // Dispose leaves Created untouched, so Remove resets it afterwards.
            Dispose();

            Created = false;
        }

        /// <summary>
        /// Creates an angular dimension.
        /// </summary>
        /// <param name="v">The view where to create the dimension.</param>
        /// <param name="references">The references for the dimension.</param>
        /// <param name="angleDeg">The angle in degrees.</param>
        /// <param name="dimType">The dimension type name.</param>
        /// <param name="arrowType">The arrow head type name.</param>
        /// <returns>
        /// true if dimension was created successfully; false otherwise.
        /// </returns>
        public bool CreateAngular(Autodesk.Revit.DB.View v, ReferenceArray references, double angleDeg, string dimType, string arrowType)
        {
            // Angles under 0.01 degrees either way are rejected before any geometry is built.
            // Nothing is created and false is returned.
            if (Math.Abs(angleDeg) < 0.01)
            {
                return false;
            }

            // The arc radius is the distance between the two points.
            var dist = Point2.DistanceTo(Point1);

            var refdir = v.RightDirection.Multiply(dist);
            // For angleDeg 90, pointOnArc is taken at 45 and dimlinept at 90, measured from the
            // view's right direction scaled to the radius.
            var pointOnArc = GeometryUtils.PointInCircle3D(Point1, refdir, v.ViewDirection, angleDeg / 2);
            var dimlinept = GeometryUtils.PointInCircle3D(Point1, refdir, v.ViewDirection, angleDeg);

            try
            {
                // An empty array creates nothing and makes the method return false.
                if (references.Size > 0)
                {
                    var dimt = DimensionTypeUtils.GetOrCreateDimensionType(
                        Document,
                        DimensionStyleType.Angular,
                        dimType,
                        arrowType);

                    if (dimt is null)
                    {
                        return false;
                    }

                    // This is the three-point overload: the arc runs from Point2 to dimlinept and
                    // passes through pointOnArc.
                    Autodesk.Revit.DB.Arc arc = Autodesk.Revit.DB.Arc.Create(Point2, dimlinept, pointOnArc);

                    const double dimScale = 2.0;
                    const long dimColor = 12401408;

                    // These act on the dimension type object, not on this dimension, and run again
                    // on every creation.
                    dimt.Scale(dimScale);
                    dimt.SetColor(dimColor);

                    Dimension = AngularDimension.Create(
                        Document,
                        v,
                        arc,
                        references.Cast<Reference>().ToList(),
                        dimt);
                    // Created is set before Regenerate, so it stays true even if regeneration
                    // throws.
                    Created = true;
                    Document.Regenerate();
                }
            }
            catch (ArgumentsInconsistentException)
            {
                // Only this exception becomes false; any other one propagates to the caller.
                return false;
            }

            return references.Size > 0;
        }

        /// <summary>
        /// Creates a linear dimension.
        /// </summary>
        /// <param name="v">The view where to create the dimension.</param>
        /// <param name="references">The references for the dimension.</param>
        /// <param name="type">The dimension style type.</param>
        /// <param name="dimType">The dimension type name.</param>
        /// <param name="arrowType">The arrow head type name.</param>
        /// <returns>
        /// true if dimension was created successfully; false otherwise.
        /// </returns>
        public bool CreateLinear(Autodesk.Revit.DB.View v, ReferenceArray references, DimensionStyleType type, string dimType, string arrowType)
        {
            // Any other style type throws instead of returning false.
            switch (type)
            {
                case DimensionStyleType.Linear:
                case DimensionStyleType.LinearFixed:
                    // Line.CreateBound fails for curves shorter than this tolerance, so such
                    // points are rejected early.
                    if (Point1.DistanceTo(Point2) < Document.Application.ShortCurveTolerance)
                    {
                        return false;
                    }

                    if (references.Size > 0)
                    {
                        var dimt = DimensionTypeUtils.GetOrCreateDimensionType(
                            Document,
                            type,
                            dimType,
                            arrowType);

                        if (dimt is null)
                        {
                            return false;
                        }

                        Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(Point1, Point2);

                        const double dimScale = 2.0;
                        const long dimColor = 12401408;

                        dimt.Scale(dimScale);
                        dimt.SetColor(dimColor);

                        Dimension = Document
                            .Create
                            .NewDimension(v, line, references, dimt);
                        Created = true;
                        Document.Regenerate();
                    }

                    return references.Size > 0;

                default:
                    throw new ArgumentException("Dimension style type not linear or linear fixed.");
            }
        }
    }
}
