/*
 * Finds grid lines near a point: the pair of grids whose crossing lies closest to it, and for a
 * given grid the next grid crossing it toward the point. GridUtils works on live grid curves
 * through CurveUtils.NearestIntersection on every query. CacheGridUtils instead computes crossings
 * for each unordered grid pair once in InitCacheGrids and answers later queries from that
 * dictionary, so InitCacheGrids must run first. Overloads without a grid list fetch all grids
 * through ElementIter.Grids.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Welvidor.RevitAPI.Element;
using System;
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Geometry
{
    using Document = Autodesk.Revit.DB.Document;
    public static class GridUtils
    {
        public static Tuple<Grid, Grid> AdjacentGrids(Document doc, Grid refGrid, Grid refGrid2, XYZ refPoint)
        {
            var grids = ElementIter.Grids(doc);
            return AdjacentGrids(doc, grids, refGrid, refGrid2, refPoint);
        }

        /// <summary>
        /// Takes the crossing of the two reference grids chosen for refPoint, then searches along
        /// each reference grid from that crossing. Item1 belongs to refGrid and Item2 to refGrid2;
        /// a tuple is returned when at least one neighbour exists, so either item may be null.
        /// </summary>
        public static Tuple<Grid, Grid> AdjacentGrids(Document doc, List<Grid> grids, Grid refGrid, Grid refGrid2, XYZ refPoint)
        {
            if (refPoint == null || refGrid == null || refGrid2 == null)
            {
                return null;
            }
            XYZ interPt = CurveUtils.NearestIntersection(refGrid.Curve, refGrid2.Curve, refPoint);
            if (interPt == null)
            {
                return null;
            }
            Grid g1 = AdjacentGrid(doc, grids, refGrid, interPt, refPoint);
            Grid g2 = AdjacentGrid(doc, grids, refGrid2, interPt, refPoint);
            if (g1 != null || g2 != null)
            {
                return Tuple.Create(g1, g2);
            }
            return null;
        }

        public static Grid AdjacentGrid(Document doc, Grid refGrid, XYZ startPoint, XYZ refPoint)
        {
            var grids = ElementIter.Grids(doc);
            return AdjacentGrid(doc, grids, refGrid, startPoint, refPoint);
        }

        /// <summary>
        /// Walks along refGrid from startPoint toward refPoint's projection onto refGrid and
        /// returns the grid whose crossing comes first on that side, or null when none lies ahead.
        /// </summary>
        public static Grid AdjacentGrid(Document doc, List<Grid> grids, Grid refGrid, XYZ startPoint, XYZ refPoint)
        {
            if (refPoint == null || refGrid == null)
            {
                return null;
            }
            IntersectionResult ir = refGrid.Curve.Project(refPoint);
            if (ir == null)
            {
                return null;
            }

            XYZ refDirection = ir.XYZPoint - startPoint;
            // When refPoint projects onto startPoint there is no direction, so a straight grid
            // falls back to its own direction; a curved grid has none and the method returns null
            // below.
            if (refDirection != null && refDirection.IsZeroLength())
            {
                Line g1Line = refGrid.Curve as Line;
                if (null != g1Line)
                {
                    refDirection = g1Line.Direction;
                }
            }
            if (refDirection == null || refDirection.IsZeroLength())
            {
                return null;
            }

            double dist = double.MaxValue;
            Grid refOutGrid = null;

            foreach (var grid in grids)
            {
                if (grid.Id == refGrid.Id)
                {
                    continue;
                }

                XYZ interPt = CurveUtils.NearestIntersection(grid.Curve, refGrid.Curve, startPoint);
                if (interPt != null)
                {
                    // Distances are measured against the plane PlaneExtension.Create builds from
                    // refDirection and startPoint. Crossings at zero or negative distance are
                    // rejected, and the smallest positive one wins.
                    Plane refPlane = PlaneExtension.Create(refDirection, startPoint, doc);
                    double curDist = GeometryUtils.SignedDistanceTo(refPlane, interPt);
                    if (curDist < dist && curDist > 0)
                    {
                        dist = curDist;
                        refOutGrid = grid;
                    }
                }
            }
            return refOutGrid;
        }

        /// <summary>
        /// Find the nearest etc grids intersections, and return the two grids
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="refPoint"></param>
        /// <returns>Tuple (Item1, Item2): Item1 is horizontal direction grid, or first grid.</returns>
        public static Tuple<Grid, Grid> NearestGridsIntersections(Document doc, XYZ refPoint)
        {
            var grids = ElementIter.Grids(doc);
            return NearestGridsIntersections(doc, grids, refPoint);
        }

        /// <summary>
        /// Find the nearest etc grids intersections, and return the two grids
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="grids">pre-cached grids</param>
        /// <param name="refPoint"></param>
        /// <returns>Tuple (Item1, Item2): Item1 is horizontal direction grid, or first grid.</returns>
        public static Tuple<Grid, Grid> NearestGridsIntersections(Document doc, List<Grid> grids, XYZ refPoint)
        {
            if (refPoint == null)
            {
                return null;
            }

            // Tests every ordered pair of distinct grids and keeps the pair whose crossing lies
            // closest to refPoint. A later pair replaces it only when strictly closer, so ties
            // keep the pair found first, and null comes back when no pair crosses.
            double minDist = double.MaxValue;
            Grid refGrid1 = null;
            Grid refGrid2 = null;

            // cache curve
            Dictionary<Grid, Curve> dictCurve = new Dictionary<Grid, Curve>();
            // Reading grid.Curve once per grid avoids fetching it again inside the n-squared loop;
            // the same Grid object must not appear twice, since Dictionary.Add rejects a repeated
            // key.
            foreach (var grid in grids)
            {
                dictCurve.Add(grid, grid.Curve);
            }
            // grid intersections
            foreach (var grid1 in grids)
            {
                foreach (var grid2 in grids)
                {
                    if (grid2.Id != grid1.Id
                        && dictCurve.TryGetValue(grid1, out Curve g1Curve) && dictCurve.TryGetValue(grid2, out Curve g2Curve))
                    {
                        var interPt = CurveUtils.NearestIntersection(g1Curve, g2Curve, refPoint);
                        if (interPt != null)
                        {
                            double curDist = interPt.DistanceTo(refPoint);
                            if (curDist < minDist)
                            {
                                minDist = curDist;
                                refGrid1 = grid1;
                                refGrid2 = grid2;
                            }
                        }
                    }
                }
            }

            if (refGrid1 != null && refGrid2 != null)
            {
                return Tuple.Create(refGrid1, refGrid2);
            }
            return null;
        }
    }

    /// <summary>
    /// Holds one cached grid pair and its crossing points; Grid1 is the earlier of the two in the
    /// list given to InitCacheGrids.
    /// </summary>
    public class GridIntersectionInfo
    {
        public IList<XYZ> InterResArray { get; set; }
        public Grid Grid1 { get; set; }
        public Grid Grid2 { get; set; }
        /// <summary>
        /// 距离
        /// </summary>
        /// <param name="refPoint"></param>
        /// <returns></returns>
        public double DistanceTo(XYZ refPoint)
        {
            // Returns the distance to the closest stored crossing, or double.MaxValue when the
            // list is empty.
            double dist = double.MaxValue;
            double curDist = 0;
            foreach (XYZ item in InterResArray)
            {
                curDist = item.DistanceTo(refPoint);
                if (curDist < dist)
                {
                    dist = curDist;
                }
            }
            return dist;
        }
        /// <summary>
        /// Same scan as DistanceTo but returns the closest point itself, or null when the list is
        /// empty.
        /// </summary>
        public XYZ NearestIntersectionPt(XYZ refPoint)
        {
            XYZ retPt = null;
            double dist = double.MaxValue;
            double curDist = 0;
            foreach (XYZ item in InterResArray)
            {
                curDist = item.DistanceTo(refPoint);
                if (curDist < dist)
                {
                    dist = curDist;
                    retPt = item;
                }
            }
            return retPt;
        }
    }

    /// <summary>
    /// Until InitCacheGrids runs, and for pairs that never overlapped, lookups find nothing and
    /// return null.
    /// </summary>
    public class CacheGridUtils
    {
        /// <summary>
        /// Keyed by the two UniqueIds joined with "$" in list order; only pairs with at least one
        /// overlap point are stored.
        /// </summary>
        private Dictionary<string, GridIntersectionInfo> dictGridIntersection = new Dictionary<string, GridIntersectionInfo>();

        /// <summary>
        /// Clears old entries, then intersects each unordered pair once because index2 starts above
        /// index1; n grids cost n(n-1)/2 intersections, e.g. 4 grids give 6 pairs.
        /// </summary>
        public void InitCacheGrids(List<Grid> lstGrid)
        {
            dictGridIntersection.Clear();
            int index1 = 0, index2 = 0;
            int cntGrid = lstGrid.Count;
            string strKey;
            for (; index1 < cntGrid; ++index1)
            {
                for (index2 = index1 + 1; index2 < cntGrid; ++index2)
                {
                    if (lstGrid[index1].Id != lstGrid[index2].Id)
                    {
                        strKey = lstGrid[index1].UniqueId + "$" + lstGrid[index2].UniqueId;
                        if (!dictGridIntersection.ContainsKey(strKey))
                        {
                            var interRes = CurveExtension.IntersectWith(lstGrid[index1].Curve, lstGrid[index2].Curve);
                            if (interRes != null)
                            {
                                GridIntersectionInfo gridInfo = new GridIntersectionInfo { InterResArray = interRes, Grid1 = lstGrid[index1], Grid2 = lstGrid[index2] };
                                dictGridIntersection[strKey] = gridInfo;
                            }
                        }
                    }
                }
            }
        }

        public XYZ NearestIntersection(Grid grid1, Grid grid2, XYZ refPoint)
        {
            XYZ retPt = null;
            if (grid1 == null || grid2 == null)
            {
                return retPt;
            }

            // Each pair is stored under one key order only, so both orders are tried.
            string strKey = grid1.UniqueId + "$" + grid2.UniqueId;
            if (!dictGridIntersection.ContainsKey(strKey))
            {
                strKey = grid2.UniqueId + "$" + grid1.UniqueId;
                if (!dictGridIntersection.ContainsKey(strKey))
                {
                    return retPt;
                }
            }

            retPt = dictGridIntersection[strKey].NearestIntersectionPt(refPoint);
            return retPt;
        }

        /// <summary>
        /// Picks the cached pair whose closest crossing is nearest refPoint; ties keep the pair met
        /// first, and an empty cache gives null.
        /// </summary>
        public Tuple<Grid, Grid> NearestGridsIntersections(XYZ refPoint)
        {
            if (refPoint == null)
            {
                return null;
            }
            Grid refGrid1 = null;
            Grid refGrid2 = null;
            double minDist = double.MaxValue;
            double dist;
            foreach (var item in dictGridIntersection)
            {
                dist = item.Value.DistanceTo(refPoint);
                if (dist < minDist)
                {
                    minDist = dist;
                    refGrid1 = item.Value.Grid1;
                    refGrid2 = item.Value.Grid2;
                }
            }
            if (refGrid1 == null || refGrid2 == null)
            {
                return null;
            }
            return Tuple.Create(refGrid1, refGrid2);
        }

        /// <summary>
        /// 获得相邻二条轴网
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="refGrid"></param>
        /// <param name="refGrid2"></param>
        /// <param name="refPoint"></param>
        /// <returns></returns>
        public Tuple<Grid, Grid> AdjacentGrids(Document doc, List<Grid> grids, Grid refGrid, Grid refGrid2, XYZ refPoint)
        {
            if (refPoint == null || refGrid == null || refGrid2 == null)
            {
                return null;
            }
            // Unlike the static version the crossing comes from the cache, so the two reference
            // grids must form a cached overlapping pair.
            XYZ interPt = NearestIntersection(refGrid, refGrid2, refPoint);
            if (interPt == null)
            {
                return null;
            }
            Grid g1 = AdjacentGrid(doc, grids, refGrid, interPt, refPoint);
            Grid g2 = AdjacentGrid(doc, grids, refGrid2, interPt, refPoint);
            if (g1 != null || g2 != null)
            {
                return Tuple.Create(g1, g2);
            }
            return null;
        }

        /// <summary>
        /// Unlike the static AdjacentGrid, the cached crossing lookup and the measuring plane both
        /// use refPoint's projection on refGrid, with startPoint only fixing the search direction.
        /// Grids absent from the cache find no crossing and are never chosen.
        /// </summary>
        public Grid AdjacentGrid(Document doc, List<Grid> grids, Grid refGrid, XYZ startPoint, XYZ refPoint)
        {
            if (refPoint == null || refGrid == null)
            {
                return null;
            }
            IntersectionResult ir = refGrid.Curve.Project(refPoint);
            if (ir == null)
            {
                return null;
            }
            XYZ projPoint = ir.XYZPoint;

            XYZ refDirection = projPoint - startPoint;
            if (refDirection != null && refDirection.IsZeroLength())
            {
                Line g1Line = refGrid.Curve as Line;
                if (null != g1Line)
                {
                    refDirection = g1Line.Direction;
                }
            }
            if (refDirection == null || refDirection.IsZeroLength())
            {
                return null;
            }

            double dist = double.MaxValue;
            double curDist;
            Grid refOutGrid = null;

            foreach (var grid in grids)
            {
                if (grid.Id == refGrid.Id)
                {
                    continue;
                }

                XYZ interPt = NearestIntersection(grid, refGrid, projPoint);
                if (interPt != null)
                {
                    Plane refPlane = PlaneExtension.Create(refDirection, projPoint, doc);
                    curDist = GeometryUtils.SignedDistanceTo(refPlane, interPt);
                    // Only crossings strictly on the positive side count, and among them the
                    // nearest wins.
                    if (curDist > 0)
                    {
                        if (curDist < dist)
                        {
                            dist = curDist;
                            refOutGrid = grid;
                        }
                    }
                }
            }
            return refOutGrid;
        }
    }
}
