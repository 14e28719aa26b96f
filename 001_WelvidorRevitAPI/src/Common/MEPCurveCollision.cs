/*
 * Relates an MEP curve to an oriented box placed at a family instance, whose length runs back from
 * the instance point against its hand orientation. One method picks the curve's End connector
 * nearest the instance and projects it onto the box through Box.ProjectedPoint. The other
 * intersects the curve's line with the box solid and looks for the End connector at
 * RecessCurveEndPoint. Both return the hit point and the hit face normal through out parameters,
 * and return false with null outputs when there is no result.
 */
using Autodesk.Revit.DB;

using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Geometry;

using System.Collections.Generic;
using Autodesk.Revit.DB.Electrical;

namespace Welvidor.RevitAPI.Common
{
    public class MEPCurveCollision
    {
        /// <summary>
        /// Precondition: the instance needs a LocationPoint and the curve needs at least one End
        /// connector, because both are dereferenced without checks.
        /// </summary>
        public static bool GetExtensionToBoxForInstance(
            FamilyInstance instance,
            double boxLength, double boxWidth, double boxHeight,
            MEPCurve mepCurve,
            out Connector nearestConnector, out XYZ intersection, out XYZ faceNormal)
        {
            // Инит
            intersection = null;
            nearestConnector = null;
            faceNormal = null;  // Нормаль 

            var handOrient = instance.HandOrientation;
            var facingOrient = instance.FacingOrientation;
            var normalOrient = handOrient.CrossProduct(facingOrient);

            var pt = (instance.Location as LocationPoint).Point;
            // The box reference point sits half the box length behind the instance along
            // HandOrientation: location (10,0,0), hand (1,0,0) and length 4 give (8,0,0).
            var boxPoint = pt.Add(handOrient.Negate().Multiply(boxLength / 2));

            Connector closestConnector = null;
            foreach (Connector cnt in mepCurve.ConnectorManager.Connectors)  // Цикл по коннекторам элемента
            {
                if (cnt.ConnectorType == ConnectorType.End)  // Если тип коннектора End, то это коннектор воздуховода
                {
                    // Distances are measured to the instance location, not to the box point; on a
                    // tie, the connector met first is kept.
                    if (closestConnector is null || cnt.CoordinateSystem.Origin.DistanceTo(pt) < closestConnector.CoordinateSystem.Origin.DistanceTo(pt))  // Если этот коннектор ближе, то запоминаем
                    {
                        closestConnector = cnt;  // Запоминаем коннектор
                    }
                }
            }

            Box box = new Box(boxLength, boxWidth, boxHeight, boxPoint, handOrient, facingOrient);

            XYZ intersectionPointFaceElem = null;
            PlanarFace faceElem = null;
            if (box.ProjectedPoint(closestConnector.CoordinateSystem.Origin, out intersectionPointFaceElem, out faceElem))
            {
                nearestConnector = closestConnector;
                intersection = intersectionPointFaceElem;
                faceNormal = faceElem.FaceNormal;
            }
            return intersection is not null;
        }

        public static bool GetIntersectionToBoxForInstance(
            FamilyInstance instance,
            double boxLength,
            double boxWidth,
            double boxHeight,
            MEPCurve mepCurve,
            out Connector boxInsideConnector,
            out XYZ intersection,
            out XYZ faceNormal)
        {
            // Инит
            boxInsideConnector = null;
            intersection = null;
            faceNormal = null;  // Нормаль 

            var handOrient = instance.HandOrientation;
            var facingOrient = instance.FacingOrientation;
            var normalOrient = handOrient.CrossProduct(facingOrient);

            var pt = (instance.Location as LocationPoint).Point;
            var boxPoint = pt.Add(handOrient.Negate().Multiply(boxLength / 2));

            Box intersectionBox = new Box(boxLength, boxWidth, boxHeight, boxPoint ,handOrient, facingOrient);

            Solid iBoxSolid = intersectionBox.CreateSolid();

            LocationCurve lc = mepCurve.Location as LocationCurve;
            Line line = lc.Curve as Line;
            List<SolidCurveIntersectionData> intersections = iBoxSolid.Intersection(line, true, null);

            // Only a single reported crossing is accepted; none or several return false with all
            // outputs null.
            if (intersections.Count != 1)
            {
                return false;
            }

            intersection = intersections[0].Point;
            PlanarFace pfaceDuctCurve = intersections[0].FaceAtIntersection as PlanarFace;
            faceNormal = pfaceDuctCurve.FaceNormal;
            foreach (Connector cnt in mepCurve.ConnectorManager.Connectors)  // Цикл по коннекторам элемента
            {
                // The End connector within CYRALIAConnectConsts.Eps of RecessCurveEndPoint becomes
                // boxInsideConnector. If none matches, it stays null and the method still returns
                // true; if several match, the last one wins.
                if (cnt.ConnectorType == ConnectorType.End && cnt.CoordinateSystem.Origin.DistanceTo(intersections[0].RecessCurveEndPoint) < CYRALIAConnectConsts.Eps)
                {
                    boxInsideConnector = cnt;
                }
            }
            return true;
        }
    }
}
