using Autodesk.Revit.DB;
using System;

namespace Welvidor.RevitAPI.Geometry
{
    /// <summary>
    /// Knowing grid origin and cell dimensions (unit vectors with length) there is a possibility to get cell index for the given point
    /// GetCell - get cell index for the arbitrary point
    /// GetCellCenter - get center of the cell for the given point or cell index
    /// </summary>
    public class UVGrid
    {
        private UV origin;
        private UV vecU;
        private UV vecV;
        private double stepU;
        private double stepV;

        /// <summary>
        /// Both axis vectors are stored normalized, so cell size comes only from stepU and stepV.
        /// Axes that are the same or opposite are rejected: GetCell needs two independent
        /// directions so that each oblique projection meets its axis in exactly one point.
        /// </summary>
        public UVGrid(UV origin, UV vecU, UV vecV, double stepU, double stepV)
        {
            if (origin == null)
            {
                throw new ArgumentException("origin is null");
            }

            if (vecU == null || vecU.IsZeroLength())
            {
                throw new ArgumentException("vecU is null or invalid");
            }

            if (vecV == null || vecV.IsZeroLength())
            {
                throw new ArgumentException("vecV is null or invalid");
            }

            if (stepU <= 0)
            {
                throw new ArgumentException("stepU is invalid");
            }

            if (stepV <= 0)
            {
                throw new ArgumentException("stepV is invalid");
            }

            var normVecU = vecU.Normalize();
            var normVecV = vecV.Normalize();

            if (normVecU.IsAlmostEqualTo(normVecV) || normVecU.IsAlmostEqualTo(normVecV.Negate()))
            {
                throw new ArgumentException("vecU and vecV are parallel");
            }

            this.origin = origin;
            this.vecU = normVecU;
            this.vecV = normVecV;
            this.stepU = stepU;
            this.stepV = stepV;
        }

        public UV Origin
        {
            get { return origin; }
        }

        public UV U
        {
            get { return vecU; }
        }

        public UV V
        {
            get { return vecV; }
        }

        public double StepU
        {
            get { return stepU; }
        }

        public double StepV
        {
            get { return stepV; }
        }

        public UV GetCellCenter(UV point)
        {
            if (point == null)
            {
                throw new ArgumentException("point is null");
            }

            UVGridCell cell = GetCell(point);
            return GetCellCenter(cell);
        }

        /// <summary>
        /// There is no cell 0; indices jump from -1 to 1 at the origin. Example with stepU = 2:
        /// cellU = 1 gives 0*2 + 1 = 1, cellU = 2 gives (2-1)*2 + 1 = 3, and cellU = -2 gives -3
        /// units along U.
        /// </summary>
        public UV GetCellCenter(int cellU, int cellV)
        {
            // 1-based indexing
            // if cell[inddex] = 0
            // (cell[index] - 1) * step[index] = -step[index]
            // than subsequent calculations might lead to incorrect result
            if (cellU == 0 || cellV == 0)
            {
                throw new ArgumentException("Cell indices are 1-based and cannot be 0");
            }

            double vectorMultU = (Math.Abs(cellU) - 1) * stepU + stepU / 2;
            double vectorMultV = (Math.Abs(cellV) - 1) * stepV + stepV / 2;

            // for negative indices the direction of vector shoulld be negative
            if (cellU < 0)
            {
                vectorMultU = -vectorMultU;
            }

            if (cellV < 0)
            {
                vectorMultV = -vectorMultV;
            }

            return origin + vecU * vectorMultU + vecV * vectorMultV;
        }

        public UV GetCellCenter(UVGridCell cell)
        {
            return GetCellCenter(cell.U, cell.V);
        }

        public UVGridCell GetCell(UV point)
        {
            if (point == null)
            {
                throw new ArgumentException("point is null");
            }

            // Cell index (U, V) is equal to the number of cell (given indexing from 1)
            // So the Cell(0, 0) is actually Cell(1, 1) accorindg to its index

            // Get Cell(0, V)
            UV uAxisPnt = ProjectPointOnLineAlong(point, origin, this.vecU, this.vecV);
            // Get Cell(U, 0)
            UV vAxisPnt = ProjectPointOnLineAlong(point, origin, this.vecV, this.vecU);

            // These distances run along the possibly skewed axes, not perpendicular to them.
            UV axisDistU = uAxisPnt - origin;
            UV axisDistV = vAxisPnt - origin;

            double distU = axisDistU.GetLength();
            double distV = axisDistV.GetLength();

            // Determine the distance signs
            if (axisDistU.Normalize().IsAlmostEqualTo(vecU.Negate()))
            {
                distU = -distU;
            }

            if (axisDistV.Normalize().IsAlmostEqualTo(vecV.Negate()))
            {
                distV = -distV;
            }

            // since Cell(0; 0) is actually Cell(1, 1) move distance by one
            int cellU = (int)(distU / stepU) + (distU >= 0 ? 1 : -1);
            // The int cast truncates toward zero, so each side of the origin is shifted away from
            // zero by one. With stepU = 2: distU = 3 gives 1 + 1 = 2, distU = -3 gives -1 - 1 =
            // -2, and distU = 0 gives 1. GetCellCenter maps these back to 3, -3 and 1.
            int cellV = (int)(distV / stepV) + (distV >= 0 ? 1 : -1);

            return new UVGridCell(cellU, cellV);
        }

        /// <summary>
        /// Oblique projection: returns the point where the line through point along alongDir meets
        /// the line through lineOrigin along lineDir. Returns null when the lines do not meet in
        /// exactly one point.
        /// </summary>
        protected UV ProjectPointOnLineAlong(UV point, UV lineOrigin, UV lineDir, UV alongDir)
        {
            if (point == null)
            {
                throw new ArgumentException("point is null");
            }

            if (lineOrigin == null)
            {
                throw new ArgumentException("lineOrigin is null");
            }

            if (lineDir == null || lineDir.IsZeroLength())
            {
                throw new ArgumentException("lineDir is null or invalid");
            }

            if (alongDir == null || alongDir.IsZeroLength())
            {
                throw new ArgumentException("alongDir is null or invalid");
            }

            // Convert to 3 dimenstional points lying on XY surface
            var point3 = new XYZ(point.U, point.V, 0);
            // All inputs get Z = 0, so both lines lie in one plane and can intersect.
            var lineOrigin3 = new XYZ(lineOrigin.U, lineOrigin.V, 0);
            var lineDir3 = new XYZ(lineDir.U, lineDir.V, 0);
            var alongDir3 = new XYZ(alongDir.U, alongDir.V, 0);

            // Unbound lines let the intersection be found however far it lies from either origin.
            var lineAlong3 = Line.CreateUnbound(point3, alongDir3);
            var line3 = Line.CreateUnbound(lineOrigin3, lineDir3);

            var results = lineAlong3.IntersectWith(line3);

            if (results == null || results.Count != 1)
            {
                return null;
            }

            var result3 = results[0];

            if (result3 == null)
            {
                return null;
            }

            return new UV(result3.X, result3.Y);
        }
    }
}
