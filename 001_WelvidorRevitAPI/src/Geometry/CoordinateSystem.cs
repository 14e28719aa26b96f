using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Geometry
{
    /// <summary>
    /// Coordinate system given by the origin and the basis of a transform
    /// </summary>
    public class CoordinateSystem
    {
        /// <summary>
        /// The basis vectors are taken as given. Any scaling in the transform stays in them.
        /// </summary>
        public CoordinateSystem(Transform trf)
        {
            Origin = trf.Origin;
            BasisX = trf.BasisX;
            BasisY = trf.BasisY;
            BasisZ = trf.BasisZ;
        }

        public XYZ Origin { get; }

        public XYZ BasisX { get; }

        public XYZ BasisY { get; }

        public XYZ BasisZ { get; }
    }
}
