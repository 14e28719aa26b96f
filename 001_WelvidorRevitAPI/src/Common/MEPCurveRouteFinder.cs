/*
 * Searches a model's connector graph breadth-first for routes from one Connector to another. Each
 * queued path is a list of pairs (connector the search entered an element by, connector it leaves
 * by), seeded with (null, start). Neighbours come from Connector.AllRefs and element connectors
 * come from the connector managers, both cached on the wrapper objects the search creates. Found
 * routes are turned back into pairs of (exit of one element, entry of the next). Subclasses can
 * narrow the search through the three virtual hooks.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

using Welvidor.RevitAPI.Element;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.Common
{
    /// <summary>
    /// Finds a MEPCurves route between start and end connectors
    /// </summary>
    public class RouteFinder
    {
        /// <summary>
        /// Creates instance of MEPCurveRouteFinder
        /// </summary>
        public RouteFinder()
        {

        }

        /// <summary>
        /// Найти все маршруты между коннекторами
        /// </summary>
        /// <param name="connFrom"></param>
        /// <param name="connTo"></param>
        /// <returns>Список маршрутов между коннекторами</returns>
        public IList<IList<Tuple<Connector, Connector>>> FindRoutes(Connector connFrom, Connector connTo)
        {
            // Collects every route the search finds; the result is null, not empty, when there is
            // none.
            return FindRoutes(connFrom, connTo, false);
        }

        /// <summary>
        /// Найти уникальный маршрут между коннекторами
        /// </summary>
        public IList<Tuple<Connector, Connector>> FindUniqueRoute(Connector connFrom, Connector connTo)
        {
            // With uniqueRoute set, the search itself returns null once a second route turns up,
            // so null here means either no route or more than one.
            var routes = FindRoutes(connFrom, connTo, uniqueRoute: true);
            if (routes is null)
            {
                return null;
            }
            return routes.FirstOrDefault();
        }

        /// <summary>
        /// Hook checked before an element's connectors are expanded; returning false stops paths
        /// from passing through that element. It is not consulted for the target's owner, because
        /// reaching the target is tested first.
        /// </summary>
        protected virtual bool AllowElement(RElement elem)
        {
            return true;
        }

        /// <summary>
        /// Hook applied to each connector of an element being entered; returning false keeps the
        /// search from leaving the element through that connector.
        /// </summary>
        protected virtual bool AllowConnector(RConnector conn)
        {
            return true;
        }

        /// <summary>
        /// By default returns every connector the wrapped element exposes; an override can return a
        /// subset, and an empty list or null ends that branch.
        /// </summary>
        protected virtual IEnumerable<RConnector> GetElementConnectors(RElement elem)
        {
            return elem.Connectors;
        }

        /// <summary>
        /// Each dequeued path is extended through the neighbours of its last exit connector, and a
        /// path ends when a neighbour is the target. Nothing is marked visited across the whole
        /// search, so one element can appear on several queued branches.
        /// </summary>
        protected IList<IList<Tuple<Connector, Connector>>> FindRoutes(Connector connFrom, Connector connTo, bool uniqueRoute)
        {
            if (connFrom == null)
            {
                throw new ArgumentException("connFrom is null");
            }

            if (connTo == null)
            {
                throw new ArgumentException("connTo is null");
            }

            RConnector rConnFrom = new RConnector(connFrom);
            RConnector rConnTo = new RConnector(connTo);

            // Sameness is judged by owner id and connector id, so two wrappers of one connector
            // count as the same.
            if (AreSame(rConnFrom, rConnTo))
            {
                throw new ArgumentException("connFrom and connTo are same");
            }

            RElement elemFrom = rConnFrom.Owner;
            RElement elemTo = rConnTo.Owner;

            List<IList<Tuple<Connector, Connector>>> routes = null;

            Queue<List<Tuple<RConnector, RConnector>>> routesQueue = new Queue<List<Tuple<RConnector, RConnector>>>();
            // The seed pair has a null entry because the search starts inside the start element,
            // with connFrom as its exit.
            routesQueue.Enqueue(new List<Tuple<RConnector, RConnector>>() { Tuple.Create<RConnector, RConnector>(null, new RConnector(connFrom))});

            while (routesQueue.Count > 0)
            {
                List<Tuple<RConnector, RConnector>> path = routesQueue.Dequeue();

                if (path is null || path.Count <= 0)
                {
                    throw new InvalidOperationException("Path is null or empty");
                }

                Trace(path);

                // Every pair after the seed has both items set, so only the exit of the last pair
                // is needed to continue.
                var lastConn = path[path.Count - 1]?.Item2;
                if (lastConn is null)
                {
                    throw new InvalidOperationException("Empty connector in path");
                }

                // prevConn is the exit of the element before the current one; a neighbour equal to
                // it would lead straight back.
                RConnector prevConn = null;
                if (path.Count > 1)
                {
                    prevConn = path[path.Count - 2].Item2;
                }

                // Neighbours is never null for RConnector, because it falls back to an empty list;
                // a connector with no links simply ends this path.
                var neighs = lastConn.Neighbours;
                if (neighs != null)
                {
                    if (neighs.Count > 0)
                    {
                        foreach(var neighConn in neighs)
                        {
                            if (neighConn is null)
                            {
                                continue;
                            }

                            // Previous neighbour is the same connector
                            if (prevConn != null && AreSame(neighConn, prevConn))
                            {
                                continue;
                            }

                            // A neighbour already in the path, as an entry or an exit, would close
                            // a loop, so that branch is dropped; the check scans the whole path
                            // for each neighbour.
                            var duplicates = path.Where(cp => (cp.Item1 != null && AreSame(neighConn, cp.Item1)) || (cp.Item2 != null && AreSame(neighConn, cp.Item2)));
                            if (duplicates.Any())
                            {
                                // Already visited
                                Trace(duplicates);
                                continue;
                            }

                            // End
                            if (AreSame(neighConn, rConnTo))
                            {
                                // Pair i becomes (exit of element i, entry of element i+1), and
                                // the last exit is paired with connTo itself. For example, path
                                // [(null,A1),(B1,B2)] reaching target C1 gives [(A1,B1),(B2,C1)].
                                List<Tuple<Connector, Connector>> route = new List<Tuple<Connector, Connector>>();
                                for (int i = 0; i < path.Count - 1; i++)
                                {
                                    route.Add(Tuple.Create<Connector, Connector>(path[i].Item2.Connector, path[i + 1].Item1.Connector));
                                }
                                route.Add(Tuple.Create<Connector, Connector>(path[path.Count - 1].Item2.Connector, connTo));
                                Trace(route);

                                // After a route is recorded the loop goes on, so the remaining
                                // neighbours and queued paths are still searched for further
                                // routes.
                                if (routes is null)
                                {
                                    routes = new List<IList<Tuple<Connector, Connector>>>();
                                }

                                // A second route was found, so the route is not unique
                                if (uniqueRoute && routes.Count > 0)
                                {
                                    // The first route is dropped as well, so a non-unique search
                                    // reports null, just like a search that finds nothing.
                                    return null;
                                }

                                routes.Add(route);
                            }
                            else
                            {
                                // Find connectors from element that is connected to neighour connector
                                var neighElem = neighConn.Owner;
                                // Otherwise the search enters the neighbour's element and forks
                                // one new path for each allowed connector, including the entry
                                // connector itself.
                                if (AllowElement(neighElem))
                                {
                                    var neighElemConns = GetElementConnectors(neighElem)?.ToList();
                                    if (neighElemConns != null && neighElemConns.Count > 0)
                                    {
                                        foreach (var c in neighElemConns)
                                        {
                                            if (c != null && AllowConnector(c))
                                            {
                                                // Make a new path from this connector and store it in a queue
                                                List<Tuple<RConnector, RConnector>> newPath = new List<Tuple<RConnector, RConnector>>(path);
                                                // Each branch gets its own copy of the prefix,
                                                // because appending to the shared list would mix the
                                                // branches.
                                                newPath.Add(Tuple.Create(neighConn, c));
                                                routesQueue.Enqueue(newPath);
                                                Trace(newPath);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // When no route is found, the result is null rather than an empty list.
            if (routes is null || routes.Count <= 0)
            {
                return null;
            }

            foreach (var r in routes)
            {
                Trace(r);
            }
            return routes;
        }

        /// <summary>
        /// Throws ArgumentException for a null argument; otherwise the two count as the same only
        /// when both the owner id and the connector id match.
        /// </summary>
        private static bool AreSame(RConnector conn1, RConnector conn2)
        {
            if (conn1 == null)
            {
                throw new ArgumentException("conn1 is null");
            }
            if (conn2 == null)
            {
                throw new ArgumentException("conn2 is null");
            }

            if (conn1.OwnerId != conn2.OwnerId)
            {
                return false;
            }
            if (conn1.Id != conn2.Id)
            {
                return false;
            }

            return true;
        }

        private static void Trace(IEnumerable<Tuple<Connector, Connector>> o)
        {
        }

        private static void Trace(IEnumerable<Tuple<RConnector, RConnector>> o)
        {
        }

        /// <summary>
        /// Represents MEP connector
        /// Stores owner id, connector id and connector type
        /// </summary>
        public class RConnector
        {
            /// <summary>
            /// The wrapped Connector and its ids are fixed at construction; connType and neighbours
            /// are filled on first read and then kept.
            /// </summary>
            private Connector connector;
            private long ownerId;
            private int connectorId;
            private RElement owner;
            private ConnectorType? connType;
            private List<RConnector> neighbours;
            /// <summary>
            /// One empty list is shared by every RConnector that has no neighbours, so callers must
            /// not add to the list that Neighbours returns.
            /// </summary>
            private static List<RConnector> connsEmpty = new List<RConnector>();

            /// <summary>
            /// Throws ArgumentException when conn or its Owner is null. Each instance wraps its
            /// owner in a fresh RElement, so element caches are not shared between wrappers.
            /// </summary>
            public RConnector(Connector conn)
            {
                if (conn is null)
                {
                    throw new ArgumentException("conn is null");
                }

                Autodesk.Revit.DB.Element elem = conn.Owner;
                if (elem is null)
                {
                    throw new ArgumentException("conn.Owner is null");
                }

                connector = conn;
                owner = new RElement(elem);
                ownerId = ElemId.GetValue(elem.Id);
                connectorId = conn.Id;
                connType = null;
                neighbours = null;
            }

            public Connector Connector
            {
                get
                {
                    return connector;
                }
            }

            public long OwnerId
            {
                get
                {
                    return ownerId;
                }
            }

            public int Id
            {
                get
                {
                    return connectorId;
                }
            }

            public RElement Owner
            {
                get
                {
                    return owner;
                }
            }

            /// <summary>
            /// Read from the Revit connector once and cached in connType.
            /// </summary>
            public ConnectorType ConnectorType
            {
                get
                {
                    if (!connType.HasValue)
                    {
                        connType = connector.ConnectorType;
                    }
                    return connType.Value;
                }
            }

            /// <summary>
            /// Built once per wrapper: every connector referenced by AllRefs becomes a new
            /// RConnector, and only those on other elements with End or Curve type are kept.
            /// Because the wrappers are new each time, the search compares them with AreSame rather
            /// than by reference.
            /// </summary>
            public IList<RConnector> Neighbours
            {
                get
                {
                    if (neighbours == null)
                    {
                        try
                        {
                            // In this scenario, 'AllRefs' combines the two operations inside RefsBy and RefBy methods,
                            // and gives the final complete list of connected elements and/or reference families.
                            // Warning: In rare occasions this call could throw exceptions.
                            // Mostly when some elements with potential connectors are in the process of
                            // deletion, somehow may remain reachable after a .Delete() and “return” their
                            // connectors trough AllRefs. This could apply to Ducts, Pipes and Cable Trays
                            // so you need to be careful executing this formula, for example using API
                            // usage in combination with Events.
                            ConnectorSet refConns = connector.AllRefs;

                            if (refConns != null)
                            {
                                foreach (Connector conn in refConns)
                                {
                                    if (conn is null)
                                    {
                                        continue;
                                    }

                                    // Check if connector is another element :
                                    // If 'OwnerId' is the same as this connector's owner id, it means is a reference from itself (ignore it).
                                    RConnector rconn = new RConnector(conn);
                                    if (rconn.OwnerId == OwnerId)
                                    {
                                        continue;
                                    }

                                    // Connectors of any other ConnectorType are dropped from the
                                    // graph.
                                    if (rconn.ConnectorType != ConnectorType.End &&
                                        rconn.ConnectorType != ConnectorType.Curve)
                                    {
                                        continue;
                                    }

                                    if (neighbours == null)
                                    {
                                        neighbours = new List<RConnector>();
                                    }

                                    neighbours.Add(rconn);
                                }
                            }
                        }
                        catch (Autodesk.Revit.Exceptions.ArgumentNullException)
                        {
                            // An element is in the process of deletion.
                            neighbours = null;
                        }

                        // Having no kept references and catching an ArgumentNullException both
                        // lead to the shared empty list, which is cached so AllRefs is not read
                        // again.
                        if (neighbours == null)
                        {
                            neighbours = connsEmpty;
                        }
                    }
                    return neighbours;
                }
            }
        }

        /// <summary>
        /// Represents revit element. Stores element category and id
        /// </summary>
        public class RElement
        {
            /// <summary>
            /// A shared empty list handed out by every element without connectors; it must not be
            /// modified.
            /// </summary>
            static List<RConnector> connsEmpty = new List<RConnector>();

            private Autodesk.Revit.DB.Element element;
            private long category;
            private long id;
            private List<RConnector> connectors;

            /// <summary>
            /// Throws ArgumentException for a null element. The category comes from Category?.Id,
            /// which is null for an element without a category, and is passed to
            /// ElemId.GetCategoryValueOrInvalid.
            /// </summary>
            public RElement(Autodesk.Revit.DB.Element elem)
            {
                if (elem is null)
                {
                    throw new ArgumentException("elem is null");
                }

                element = elem;
                category = (long)ElemId.GetCategoryValueOrInvalid(element.Category?.Id);
                // When ElemId.GetValueOrNull yields null, the id falls back to the value of
                // InvalidElementId.
                id = ElemId.GetValueOrNull(element.Id) ?? ElemId.GetValue(ElementId.InvalidElementId);
                connectors = null;
            }

            public Autodesk.Revit.DB.Element Element
            {
                get
                {
                    return element;
                }
            }

            public long Category
            {
                get
                {
                    return category;
                }
            }

            public long Id
            {
                get
                {
                    return id;
                }
            }

            /// <summary>
            /// Built once: the connector set comes from the connector manager of a Wire, MEPCurve
            /// or FabricationPart, or from the MEPModel of a FamilyInstance; every other kind of
            /// element gets the shared empty list.
            /// </summary>
            public IList<RConnector> Connectors
            {
                get
                {
                    ConnectorSet connSet = null;

                    if (connectors == null)
                    {
                        if (Element is Wire wire)
                        {
                            connSet = wire.ConnectorManager?.Connectors;
                        }
                        else if (Element is MEPCurve curve)
                        {
                            connSet = curve.ConnectorManager?.Connectors;
                        }
                        else if (Element is FabricationPart part)
                        {
                            connSet = part.ConnectorManager?.Connectors;
                        }
                        else if (Element is FamilyInstance fi)
                        {
                            // Any exception while reading a family instance's connectors is
                            // swallowed, so that instance counts as having no connectors.
                            try
                            {
                                connSet = fi.MEPModel?.ConnectorManager?.Connectors;
                            }
                            catch (Exception)
                            {
                                // Ignore the exception
                            }
                        }

                        if (connSet != null)
                        {
                            foreach (Connector conn in connSet)
                            {
                                if (conn is null)
                                {
                                    continue;
                                }

                                RConnector rconn = new(conn);
                                if (connectors == null)
                                {
                                    connectors = new();
                                }

                                connectors.Add(rconn);
                            }
                        }

                        // Null entries are skipped. An empty or missing set leaves connectors
                        // null, which becomes the shared empty list so later reads skip this work.
                        if (connectors == null)
                        {
                            connectors = connsEmpty;
                        }
                    }
                    return connectors;
                }
            }
        }
    }
}
