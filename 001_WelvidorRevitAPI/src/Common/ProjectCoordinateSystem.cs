/*
 * Builds a Transform for one of four project coordinate systems. The basis is either the identity
 * or a rotation about Z by the project's true north angle, and the origin depends on the chosen
 * Type. Two ProjectPosition overloads return a point's position, one for a given location and one
 * for the document's active location, and each returns null when given null.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Common
{
    using Document = Autodesk.Revit.DB.Document;

    public class ProjectCoordinateSystem
    {
        public enum Type
        {
            Shared = 0,
            Site,
            Project,
            Internal
        };

        public static Transform GetTransform(Document doc, Type type, bool useTrueNorth)
        {
            var projectBasePoint = BasePoint.GetProjectBasePoint(doc);
            // The angle is read from the active project location at the project base point; with
            // useTrueNorth false, the rotation is the identity.
            var angle = useTrueNorth ? doc.ActiveProjectLocation.GetProjectPosition(projectBasePoint.Position).Angle : 0.0;
            var rotation = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, XYZ.Zero);

            var origin = XYZ.Zero;
            switch (type)
            {
                case Type.Shared:
                    // Shared uses the base point's shared position minus its rotated internal
                    // position. Site and Project negate the rotated survey point or base point
                    // instead, and Internal stays at zero because rotating zero gives zero.
                    origin = projectBasePoint.SharedPosition.Subtract(rotation.OfPoint(projectBasePoint.Position));
                    break;
                case Type.Site:
                    origin = rotation.OfPoint(BasePoint.GetSurveyPoint(doc).Position).Negate();
                    break;
                case Type.Project:
                    origin = rotation.OfPoint(projectBasePoint.Position).Negate();
                    break;
                case Type.Internal:
                    origin = rotation.OfPoint(XYZ.Zero);
                    break;
            }

            return CreateTransform(rotation.BasisX, rotation.BasisY, rotation.BasisZ, origin);
        }

        public static ProjectPosition ProjectPosition(ProjectLocation prjLoc, XYZ point)
        {
            if (prjLoc is null)
                return null;
            return prjLoc.GetProjectPosition(point);
        }

        public static ProjectPosition ProjectPosition(Document doc, XYZ point)
        {
            if (doc is null)
                return null;
            return ProjectPosition(doc.ActiveProjectLocation, point);
        }

        /// <summary>
        /// Returns null if any input is null; otherwise it starts from a pure translation and
        /// overwrites its basis vectors.
        /// </summary>
        private static Transform CreateTransform(XYZ xVec, XYZ yVec, XYZ zVec, XYZ origin)
        {
            if (xVec is null || yVec is null || zVec is null || origin is null)
                return null;
            var transform = Transform.CreateTranslation(origin);
            transform.BasisX = xVec;
            transform.BasisY = yVec;
            transform.BasisZ = zVec;
            return transform;
        }
    }
}
