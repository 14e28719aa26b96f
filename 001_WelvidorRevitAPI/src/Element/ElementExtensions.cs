using System.Linq;

namespace Welvidor.RevitAPI.Element;

/// <summary>
/// Extension methods for <see cref="Autodesk.Revit.DB.Element" />.
/// </summary>
public static class ElementExtensions
{
    /// <summary>
    /// Whether the element is a model instance.
    /// </summary>
    public static bool IsInstance(this Autodesk.Revit.DB.Element elem)
    {
        if (elem == null)
        {
            throw new System.ArgumentNullException(nameof(elem));
        }

        // Types and families are never instances.
        if (elem is Autodesk.Revit.DB.ElementType)
        {
            return false;
        }

        if (elem is Autodesk.Revit.DB.Family)
        {
            return false;
        }

        // A valid type id proves an instance. Without one, the element still counts as an instance
        // if it can take a type.
        if (elem.GetTypeId() != Autodesk.Revit.DB.ElementId.InvalidElementId)
        {
            return true;
        }

        return elem.CanHaveTypeAssigned();
    }

    /// <summary>
    /// Try to get the id of the <see cref="Autodesk.Revit.DB.Category" /> of the <see cref="Autodesk.Revit.DB.Element" />
    /// as a 32-bit integer.
    /// </summary>
    public static int CategoryOf32(this Autodesk.Revit.DB.Element elem) => ElemId.ConvertTo32(elem.CategoryOf64());

    /// <summary>
    /// Try to get the id of the <see cref="Autodesk.Revit.DB.Category" /> of the <see cref="Autodesk.Revit.DB.Element" />.
    /// </summary>
    public static long CategoryOf64(this Autodesk.Revit.DB.Element elem)
    {
        if (elem == null)
        {
            throw new System.ArgumentNullException(nameof(elem));
        }

        Autodesk.Revit.DB.Category category = elem.Category;
        if (category == null)
        {
            // -1 signals that there is no category, so comparisons against BuiltInCategory values
            // never match it.
            return -1L;
        }

        Autodesk.Revit.DB.ElementId elemId = category.Id;
        return elemId == null ? -1L : ElemId.GetValue(elemId);
    }

    /// <summary>
    /// The type element of the element, or null if the element has no valid type id.
    /// </summary>
    public static Autodesk.Revit.DB.Element TypeElement(this Autodesk.Revit.DB.Element elem)
    {
        if (elem == null)
        {
            throw new System.ArgumentNullException(nameof(elem));
        }

        Autodesk.Revit.DB.ElementId typeId = elem.GetTypeId();
        if (ElemId.IsNullOrInvalid(typeId))
        {
            return null;
        }

        return elem.Document.GetElement(typeId);
    }
    /// <summary>
    /// Convert object of Element type to <see cref="ObjectId" />.
    /// </summary>
    /// <param name="elem"><see cref="Autodesk.Revit.DB.Element" /></param>
    /// <param name="scope">Id scope.</param>
    /// <returns>ObjectId</returns>
    /// <exception cref="System.ArgumentNullException">Argument value can't be null.</exception>
    /// <exception cref="System.ArgumentException">Source element is not valid.</exception>
    public static ObjectId GetObjectId(this Autodesk.Revit.DB.Element elem, ObjectIdScope scope)
    {
        if (elem == null)
        {
            throw new System.ArgumentNullException(nameof(elem));
        }

        if (!elem.IsValidObject)
        {
            throw new System.ArgumentException("Element or id is not valid.", nameof(elem));
        }

        Autodesk.Revit.DB.ElementId id = elem.Id;
        // Private scope keeps only the ElementId. Local scope uses the document's hash code, which
        // only means something within the running session, plus the unique id and the id. Any
        // other scope uses the project GlobalId, which can throw InvalidOperationException, plus
        // the unique id.
        return id == Autodesk.Revit.DB.ElementId.InvalidElementId ? throw new System.ArgumentException("Element or id is not valid.", nameof(elem)) : scope == ObjectIdScope.Private ? new ObjectId(id) : scope == ObjectIdScope.Local ? new ObjectId(elem.Document.GetHashCode().ToString(), elem.UniqueId, id, true) : new ObjectId(elem.Document.GlobalId().ToString(), elem.UniqueId);
    }

    /// <summary>
    /// Is element having its demolished phase defined.
    /// </summary>
    /// <param name="elem">Element to test.</param>
    /// <returns>True if element phase is defined.</returns>
    public static bool IsDemolished(this Autodesk.Revit.DB.Element elem)
    {
        if (elem == null)
        {
            throw new System.ArgumentNullException(nameof(elem));
        }

        Autodesk.Revit.DB.ElementId demolishedPhaseId = elem.DemolishedPhaseId;
        return demolishedPhaseId != null && demolishedPhaseId != Autodesk.Revit.DB.ElementId.InvalidElementId;
    }

    /// <summary>
    /// Overrides color of element in view.
    /// </summary>
    /// <param name="elem">Element to coloring.</param>
    /// <param name="c">Color.</param>
    /// <param name="v">View.</param>
    /// <param name="internalTr">Indicates if transaction is open from outside</param>
    /// <returns>Previous color</returns>
    public static Autodesk.Revit.DB.Color SetColor(
        this Autodesk.Revit.DB.Element elem,
        Autodesk.Revit.DB.Color c,
        Autodesk.Revit.DB.View v,
        bool internalTr = true)
    {
        // Return value is previous colroing of the element
        if (c == null)
        {
            return null;
        }

        // When internalTr is false, the caller must already have a transaction open; the local
        // Transaction is then never started.
        using (Autodesk.Revit.DB.Transaction tr = new Autodesk.Revit.DB.Transaction(elem.Document))
        {
            try
            {
                // Overrides are read before the transaction starts; reading does not modify the
                // document.
                Autodesk.Revit.DB.OverrideGraphicSettings ogs = v.GetElementOverrides(elem.Id);
                if (internalTr)
                {
                    _ = tr.Start("Element coloring");
                }

                // Only the projection line color changes; all other override settings are written
                // back as they were.
                Autodesk.Revit.DB.Color prev = ogs.ProjectionLineColor;
                _ = ogs.SetProjectionLineColor(c);
                v.SetElementOverrides(elem.Id, ogs);
                if (internalTr)
                {
                    _ = tr.Commit();
                }

                return prev;
            }
            catch (System.Exception)
            {
                // Any failure returns null, just as a null color does. A started but uncommitted
                // transaction is rolled back when it is disposed.
                return null;
            }
        }
    }
    /// <summary>
    /// Whether the <see cref="Autodesk.Revit.DB.ElementId" /> is valid a.k.a. different from
    /// <see cref="Autodesk.Revit.DB.ElementId.InvalidElementId" />.
    /// </summary>
    public static bool IsValidId(this Autodesk.Revit.DB.ElementId eid) =>
        eid != null && eid != Autodesk.Revit.DB.ElementId.InvalidElementId;
    /// <summary>
    /// Predicate test element's unique id.
    /// </summary>
    /// <param name="element">Tested source element.</param>
    /// <returns>True if element has same unique id as the tested source element.</returns>
    public static System.Predicate<Autodesk.Revit.DB.Element> UniqueIdPredicate(this Autodesk.Revit.DB.Element element) =>
        e =>
        element.IsValidObject && e != null && e.IsValidObject && element?.UniqueId == e.UniqueId;
    /// <summary>
    /// Fetch element's geometry using default option if not provided.
    /// </summary>
    /// <param name="e"><see cref="Autodesk.Revit.DB.Element" />.</param>
    /// <param name="geomOpts">Geometry option.</param>
    /// <returns>Element's geometry.</returns>
    public static Autodesk.Revit.DB.GeometryElement GetGeometry(
        this Autodesk.Revit.DB.Element e,
        Autodesk.Revit.DB.Options geomOpts = null)
    {
        // Caller options are used as given. The defaults compute references, use fine detail and
        // include non-visible objects.
        Autodesk.Revit.DB.Options go = geomOpts ?? new Autodesk.Revit.DB.Options
        {
            ComputeReferences = true,
            DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine,
            IncludeNonVisibleObjects = true,
        };
        return e.get_Geometry(go);
    }

    /// <summary>
    /// Connector manager for <see cref="Autodesk.Revit.DB.MEPCurve" /> or
    /// <see cref="Autodesk.Revit.DB.FamilyInstance.MEPModel" /> elements.
    /// </summary>
    /// <param name="e">Element to fetch connector manager for.</param>
    /// <returns>The <see cref="Autodesk.Revit.DB.ConnectorManager" />.</returns>
    public static Autodesk.Revit.DB.ConnectorManager ConnectorManager(this Autodesk.Revit.DB.Element e)
    {
        // Curve categories, wires included, are read as MEPCurve; everything else goes through
        // FamilyInstance.MEPModel. Any other element yields null.
        if (e.CategoryOf64() == (long)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves ||
            e.CategoryOf64() == (long)Autodesk.Revit.DB.BuiltInCategory.OST_FlexPipeCurves ||
            e.CategoryOf64() == (long)Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves ||
            e.CategoryOf64() == (long)Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves ||
            e.CategoryOf64() == (long)Autodesk.Revit.DB.BuiltInCategory.OST_CableTray ||
            e.CategoryOf64() == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Conduit ||
            e.CategoryOf64() == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Wire)
        {
            return (e as Autodesk.Revit.DB.MEPCurve)?.ConnectorManager;
        }

        return (e as Autodesk.Revit.DB.FamilyInstance)?.MEPModel?.ConnectorManager;
    }
    /// <summary>
    /// Whether the element has connector with specified system classification.
    /// </summary>
    /// <param name="e">Element to test.</param>
    /// <param name="msc">System classification to look for.</param>
    /// <returns>True if the element has connector with the specified system classification.</returns>
    public static bool HasSystemClassification(this Autodesk.Revit.DB.Element e, Autodesk.Revit.DB.MEPSystemClassification msc)
    {
        Autodesk.Revit.DB.ConnectorManager cm = e.ConnectorManager();
        // Only physical connectors are considered. An element without a connector manager returns
        // false.
        return cm != null && cm.Connectors.Cast<Autodesk.Revit.DB.Connector>().Where(c => c.IsTypeOf(Autodesk.Revit.DB.ConnectorType.Physical)).Any(c => c.SystemClassification() == msc);
    }
    /// <summary>
    /// Location curve of an element.
    /// </summary>
    /// <param name="element">Source element.</param>
    /// <returns>Location curve or null.</returns>
    public static Autodesk.Revit.DB.Curve LocationCurve(this Autodesk.Revit.DB.Element element)
    {
        Autodesk.Revit.DB.Location loc = element?.Location;
        // Null for a null element or for one that is not located by a curve.
        return (loc as Autodesk.Revit.DB.LocationCurve)?.Curve;
    }
    /// <summary>
    /// Whether the element is an insulation.
    /// </summary>
    /// <param name="element">Source element.</param>
    /// <returns>True if element is an insulation.</returns>
    public static bool IsInsulation(this Autodesk.Revit.DB.Element element)
    {
        long cat = element.CategoryOf64();
        return (cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_PipeInsulations || cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_DuctInsulations);
    }
    /// <summary>
    /// Does element represent a curve-based category.
    /// </summary>
    /// <param name="element">Source element.</param>
    /// <returns>True if curve-based category.</returns>
    public static bool IsCurve(this Autodesk.Revit.DB.Element element)
    {
        long cat = element.CategoryOf64();
        return (cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves ||
                cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_FlexPipeCurves ||
                cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves ||
                cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves ||
                cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_CableTray ||
                cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Conduit);
    }

    /// <summary>
    /// Whether the element belongs to fabrication part category.
    /// </summary>
    /// <param name="element">The element to check.</param>
    /// <returns>True if element belongs to fabrication part category.</returns>
    public static bool IsFabPart(this Autodesk.Revit.DB.Element element)
    {
        long cat = element.CategoryOf64();
        return (cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_FabricationHangers ||
            cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_FabricationDuctwork ||
            cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_FabricationPipework ||
            cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_FabricationContainment);
    }
    /// <summary>
    /// Fetch element's location point.
    /// </summary>
    /// <param name="element">Element to fetch <see cref="Autodesk.Revit.DB.XYZ" /> point from.</param>
    /// <returns><see cref="Autodesk.Revit.DB.XYZ" /> point if element has one, otherwise null.</returns>
    public static Autodesk.Revit.DB.XYZ LocationPoint(this Autodesk.Revit.DB.Element element)
    {
        // Fetch element's location
        Autodesk.Revit.DB.Location loc = element.Location;
        long cat = element.CategoryOf64();

        // DirectShape elements could have location of LocationCurve type and it is indistinguishable aside from category id
        if (element is Autodesk.Revit.DB.DirectShape)
        {
            return (loc as Autodesk.Revit.DB.LocationPoint)?.Point;
        }

        // Wire elements may or may not have LocationCurve as their Location
        if (cat == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Wire)
        {
            // The wire midpoint is taken from geometry in the active view. When several geometry
            // objects are returned, the last one decides the result.
            Autodesk.Revit.DB.XYZ start = null;
            Autodesk.Revit.DB.XYZ end = null;
            Autodesk.Revit.DB.XYZ mid = null;
            try
            {
                Autodesk.Revit.DB.Electrical.Wire wire = (Autodesk.Revit.DB.Electrical.Wire)element;
                Autodesk.Revit.DB.Options opts = new()
                {
                    View = element.Document.ActiveView
                };
                Autodesk.Revit.DB.GeometryElement geo = wire.get_Geometry(opts);
                foreach (Autodesk.Revit.DB.GeometryObject geomObj in geo)
                {
                    if (wire.WiringType == Autodesk.Revit.DB.Electrical.WiringType.Chamfer)
                    {
                        // Chamfer wires are polylines. With two points the midpoint is their
                        // average. Otherwise the interior vertex nearest the midpoint of the first
                        // and last point is used; for example, (0,0,0),(4,4,0),(10,0,0) gives
                        // candidate (5,0,0) and mid (4,4,0).
                        Autodesk.Revit.DB.PolyLine polyLine = (Autodesk.Revit.DB.PolyLine)geomObj;
                        if (polyLine.NumberOfCoordinates == 2)
                        {
                            start = polyLine.GetCoordinate(0);
                            end = polyLine.GetCoordinate(1);
                            mid = end.Subtract(start).Divide(2.0);
                            mid = start.Add(mid);
                        }
                        else
                        {
                            start = polyLine.GetCoordinate(0);
                            end = polyLine.GetCoordinate(polyLine.NumberOfCoordinates - 1);
                            Autodesk.Revit.DB.XYZ candidate = end.Subtract(start).Divide(2.0);
                            candidate = start.Add(candidate);
                            // Starting from the first interior vertex means the result is always a
                            // vertex of the polyline.
                            mid = polyLine.GetCoordinate(1);
                            for (int i = 1; i < polyLine.NumberOfCoordinates - 1; i++)
                            {
                                if (candidate.DistanceTo(polyLine.GetCoordinate(i)) < candidate.DistanceTo(mid))
                                {
                                    mid = polyLine.GetCoordinate(i);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For non-chamfer wires, the chord midpoint is projected onto the curve so
                        // the point lies on the wire itself.
                        Autodesk.Revit.DB.Curve curve = (Autodesk.Revit.DB.Curve)geomObj;
                        start = curve.GetEndPoint(0);
                        end = curve.GetEndPoint(1);
                        mid = end.Subtract(start).Divide(2.0);
                        mid = start.Add(mid);
                        Autodesk.Revit.DB.IntersectionResult result = curve.Project(mid);
                        mid = result.XYZPoint;
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // Geometry of an unexpected shape or an out-of-range coordinate index returns null
                // directly, without the location-curve fallback below.
                return null;
            }
            catch (System.InvalidCastException)
            {
                return null;
            }
            catch (Autodesk.Revit.Exceptions.ArgumentOutOfRangeException)
            {
                return null;
            }

            // Fall to default if failed to find all the points indicated above
            if (mid == null && loc is Autodesk.Revit.DB.LocationCurve curveLoc)
            {
                start = curveLoc.Curve.GetEndPoint(0);
                end = curveLoc.Curve.GetEndPoint(1);
                mid = end.Subtract(start).Divide(2.0);
                mid = start.Add(mid);
            }

            return mid;
        }

        // Insulation is detected by category id; its location is taken from the host element
        if (element.IsInsulation())
        {
            // Insulation takes the location point of its host; a missing host gives null.
            if (element is Autodesk.Revit.DB.InsulationLiningBase insulation &&
                insulation.HostElementId != null)
            {
                Autodesk.Revit.DB.Element host = element.Document.GetElement(insulation.HostElementId);
                return host == null ? null : host.LocationPoint();
            }
        }
        // Catch the curve categories or in case of DWG paths, we cast this to LocationCurve regardless of whether there is a category on it or not
        // Generic type casting also catches potential nulls that must be accounted for in following statements
        else if (element.IsCurve() || (loc != null && loc.GetType() == typeof(Autodesk.Revit.DB.LocationCurve)))
        {
            if (loc is Autodesk.Revit.DB.LocationCurve curveLoc)
            {
                // For a bound curve, the chord midpoint is projected onto the curve. If the
                // projection fails, the chord midpoint itself is returned.
                if (curveLoc.Curve != null && curveLoc.Curve.IsBound)
                {
                    Autodesk.Revit.DB.XYZ start = curveLoc.Curve.GetEndPoint(0);
                    Autodesk.Revit.DB.XYZ end = curveLoc.Curve.GetEndPoint(1);
                    Autodesk.Revit.DB.XYZ mid = end.Subtract(start).Divide(2.0);
                    mid = start.Add(mid);
                    try
                    {
                        Autodesk.Revit.DB.IntersectionResult result = curveLoc.Curve.Project(mid);
                        mid = result.XYZPoint;
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                    {
                        // Ignore exception
                    }

                    return mid;
                }
                else if (curveLoc.Curve != null && curveLoc.Curve is Autodesk.Revit.DB.Arc arcCurve)
                {
                    // An unbound arc is a full circle with no end points, so its center is used
                    // instead.
                    return arcCurve.Center;
                }
            }
            else if (loc is Autodesk.Revit.DB.LocationPoint pointLoc)
            {
                // DWG paths
                return pointLoc.Point;
            }
        }
        // FamilyInstance may have both LocationPoint or LocationCurve, except MEPModel which has only LocationPoint
        else if (element is Autodesk.Revit.DB.FamilyInstance familyInst)
        {
            // Family instances located by a curve return null here.
            return (loc as Autodesk.Revit.DB.LocationPoint)?.Point;
        }
        // Space is not actually based on FamilyInstance thus caught by special case
        else if (element.GetType() == typeof(Autodesk.Revit.DB.Mechanical.Space))
        {
            Autodesk.Revit.DB.LocationPoint spaceLoc = (Autodesk.Revit.DB.LocationPoint)loc;
            return spaceLoc.Point;
        }
        // Fabrication part is final option to pick
        else if (element.IsFabPart())
        {
            if (element is Autodesk.Revit.DB.FabricationPart fabPart)
            {
                // Fabrication parts use the origin of their transform.
                Autodesk.Revit.DB.Transform tr = fabPart.GetTransform();
                if (tr is not null)
                {
                    return tr.Origin;
                }
            }
        }

        // Every other case, including elements without a usable location, returns null.
        return null;
    }

    /// <summary>
    /// Get associated level of an element.
    /// </summary>
    /// <note>
    /// Not 100% reliable if element is split on multiple levels.
    /// </note>
    /// <param name="element">Element.</param>
    /// <returns><see cref="Autodesk.Revit.DB.Level" /> if found otherwise null.</returns>
    public static Autodesk.Revit.DB.Level Level(this Autodesk.Revit.DB.Element element)
    {
        if (element != null)
        {
            // Variable does not need to be tested nor is it used until conditional block later
            Autodesk.Revit.DB.FamilyInstance familyInst = element as Autodesk.Revit.DB.FamilyInstance;

            // Curve-based MEP elements carry their reference level
            if (element.IsCurve())
            {
                // Curve-category elements that are not MEPCurve fall through to the schedule level
                // parameter below.
                if (element is Autodesk.Revit.DB.MEPCurve mepCurve)
                {
                    return mepCurve.ReferenceLevel;
                }
            }
            // This shall be safe to invoke even if element does not have a category id
            else if (element.CategoryOf64() == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Wire)
            {
                // Fetch view id first
                Autodesk.Revit.DB.ElementId vid = element.OwnerViewId;
                // Wires belong to a view. Their level is the level that view is generated from, or
                // null if the view has none.
                if (vid == null)
                {
                    return null;
                }

                // Fetch view from element id
                Autodesk.Revit.DB.View view = element.Document.GetElement(vid) as Autodesk.Revit.DB.View;
                if (view == null)
                {
                    return null;
                }

                // Level associated to the view is the level of this wire
                return view.GenLevel;
            }
            // Section or elevation based viewports does not have a level id.
            else if (element.LevelId != null &&
                element.LevelId != Autodesk.Revit.DB.ElementId.InvalidElementId)
            {
                // An element's own LevelId takes precedence over the insulation and host-instance
                // branches below, so insulation with a valid LevelId never reaches the host
                // lookup.
                return (Autodesk.Revit.DB.Level)element.Document.GetElement(element.LevelId);
            }
            else if (element.IsInsulation())
            {
                if (element is
                    Autodesk.Revit.DB.InsulationLiningBase insulation &&
                    insulation.HostElementId != null)
                {
                    // Fetch host element
                    Autodesk.Revit.DB.Element host = element.Document.GetElement(insulation.HostElementId);
                    if (host != null)
                    {
                        // Recursive call on the host; the host's own branches decide its level.
                        return host.Level();
                    }
                }
            }
            // This check must be last to check within this if-chain, because it catches almost any element including OST_DuctInsulations but is superior in case of family instances
            else if (familyInst != null &&
                familyInst.Host != null &&
                familyInst.Host.LevelId != null &&
                familyInst.Host.LevelId != Autodesk.Revit.DB.ElementId.InvalidElementId)
            {
                return (Autodesk.Revit.DB.Level)familyInst.Document.GetElement(familyInst.Host.LevelId);
            }

            // Tap generative system property
            Autodesk.Revit.DB.ElementId elemId = null;
            // Fallback for elements that matched no branch, or whose branch found nothing: the
            // schedule level parameter.
            Autodesk.Revit.DB.Parameter param = element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SCHEDULE_LEVEL_PARAM);
            if (param != null)
            {
                elemId = param.AsElementId();
            }

            // Fetch associated level element if found
            if (elemId != null &&
                elemId != Autodesk.Revit.DB.ElementId.InvalidElementId)
            {
                return (Autodesk.Revit.DB.Level)element.Document.GetElement(elemId);
            }
        }

        return null;
    }
}
