using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Common;
using Welvidor.RevitAPI.Geometry;
using Welvidor.RevitAPI.View;
using static Welvidor.RevitAPI.Common.SelectionExtension;
using static Welvidor.RevitAPI.View.ViewExtensions;

namespace Welvidor.RevitAPI.Element {
  using Document = Autodesk.Revit.DB.Document;
  using Element = Autodesk.Revit.DB.Element;
  using View = Autodesk.Revit.DB.View;
  using Application = System.Windows.Forms.Application;

  /// <summary>
  /// The <c>ZoomManager</c> class is an abstract class that provides public and public virtual methods for zooming
  /// to an element, or a list of elements in a <c>Revit document</c>.
  /// A public method is attempted to show the element of interest in the current <c>View</c>. If not 
  /// succeeded, the following approach is taken to find a <c>View</c> in which the element can be found:
  /// <list type="number">
  /// <item>The current <c>View</c> of the <c>Revit document</c>. If the <c>View</c> type of the current <c>View</c> is not
  /// equal to one of the :HT(Allowed ViewTypes)hash set, then this step is skipped.</item>
  /// <item>One of the :REF(open active views):se is picked.
  /// It is also checked whether the element of interest in displayed in the :REF(active view):se.
  /// If the <c>View</c> type of an <c>active view</c> is not
  /// equal to one of the :HT(Allowed ViewTypes)hash set, then this step is skipped.</item>
  /// <item>If the <c>View</c> of interest can still not be found, then a dialog box offers to select one of 
  /// situations of the following table respectively.</item>
  /// </list>
  /// If more than one :REF(open active view):se exist, then one of them is selected:
  /// <list type="number">
  /// <item>Firstly, :REF(open active plan and ceiling plan views):se in the :HT(Preferred level):hash set is searched.</item>
  /// <item>Secondly, :REF(open active 3D and sectional views):se are in the :HT(Preferred level):hash set are searched.</item>
  /// <item>Thirdly, :REF(open active 3D views):se are searched.</item>
  /// <item>Fourthly, :REF(open active sectional views):se are searched.</item>
  /// </list>
  /// </summary>
  public abstract class ZoomManager {
    private Document? document;
    private bool hasDetailComponents;
    private HashSet<ViewType> allowedViewTypes;

    public double NormalZoomMargin_m { get; set; }
    public double BigBoundingBoxZoomMargin_m { get; set; }
    public double LimitForBigBoundingBox_m { get; set; }

    protected UIDocument UiDocument { get; set; }

    protected abstract bool ShowUI(List<View> allowedViews, List<View> templateViews, out FilteredViewData? filteredViews);
    protected abstract void StartProgress();
    protected abstract void StopProgress();

    /// <summary>
    /// Constructor for the derived classes.
    /// </summary>
    /// <param name="uiDoc">It needs an open Revit document as an UIDocument type.</param>
    public ZoomManager(UIDocument uiDoc) {
      // Defaults are a 3 m normal margin, a 1 m margin for big boxes and a 10 m size limit.
      Init(uiDoc, 3.0, 1.0, 10.0);
    }

    public ZoomManager(UIDocument uiDoc, double normalZoomMargin_m, double bigBoundingBoxZoomMargin_m, double limitForBigBB) {
      Init(uiDoc, normalZoomMargin_m, bigBoundingBoxZoomMargin_m, limitForBigBB);
    }

    /// <summary>
    /// This method allows to zoom to an existing element, or a list of element in the activate 
    /// view or a <c>Revit document</c>.
    /// </summary>
    /// <param name="elemList"> A list of elements to zoom to.</param>
    /// <returns>A value that tells whether the element instances zoomed to was well done.</returns>
    public bool ZoomToElements(List<Element> elemList, bool allowElementSelection) {
      List<ElementId> elemIdList = elemList.Select(e => e.Id).ToList();
      return ZoomToElements(elemList, elemIdList, allowElementSelection);
    }

    /// <summary>
    /// This public method allows to zoom to an existing element, or a list of element in the activate 
    /// view or a <c>Revit document</c>.
    /// </summary>
    /// <param name="ids"> The list of the <c>ElementIds</c> of elements to zoom to.</param>
    /// <returns>A value that tells whether the element instances zoomed to was well done.</returns>
    public bool ZoomToElements(List<ElementId> ids, bool allowElementSelection) {
      List<Element> elemList = new List<Element>();
      foreach (ElementId id in ids) {
        Element? elem = document.GetElement(id);
        if (elem is not null)
          elemList.Add(elem);
      }
      // Ids that did not resolve are dropped from the element list but kept in the id list. The id
      // filter in the view collectors still uses all of them.
      return ZoomToElements(elemList, ids, allowElementSelection);
    }

    /// <summary>
    /// This protected method gets the bounding box of a list of elements. Please note that the elements 
    /// have to either be directly situated in the model document or in a view that belongs to the model 
    /// document. This means that the elements must not belong to any linked Revit document. Otherwise the 
    /// bounding box will be null which will cause the zoom to elements to fail.
    /// <para>In the case, the element instances are hosted by linked elements, the derived classes have to override
    /// this method and have to provide an own bounding box.</para>
    /// </summary>
    /// <param name="view">The view from which the bounding box is evaluated. In the case of a null value, the complete 
    /// bounding box is returned.</param>
    /// <param name="elements">The elements from which the bounding box has to be computed.</param>
    /// <returns>The bounding box of the elements.</returns>
    protected virtual BoundingBox? GetBoundigBoxOfElements(View view, List<Element> elements) {
      return BoundingBoxUtils.BoundingBoxOfElements(view, elements);
    }

    /// <summary>
    /// This public method allows to zoom to an existing element, or a list of element in the activate 
    /// view or a <c>Revit document</c>.
    /// </summary>
    /// <param name="ids"> The list of the <c>ElementIds</c> of elements to zoom to.</param>
    /// <param name="elemList"> A list of elements to zoom to.</param>
    /// <returns>A value that tells whether the element instances zoomed to was well done.</returns>
    /// <remarks>
    /// This public methods allow to find the active view where the element of interest is displayed.
    /// If the element is not displayed in the current active view of the Revit document, then a
    /// Revit dialog box appears in which a list of views is displayed. In those views the element
    /// can be found.
    /// It is possible to select one of the views in that list. In this case, the element will be
    /// zoomed to and will be zoomed.
    /// It is also possible to take for every element it's <c>ViewSpecific</c> view. In this case, the
    /// element of interest will not only be zoomed to but will also be selected.
    /// </remarks>
    private bool ZoomToElements(List<Element> elemList, List<ElementId> ids, bool allowElementSelection) {
      // Check if the list of elements is not empty.
      if (elemList == null || elemList.Count == 0)
        return false;

      // Check if any element is a detail component.
      Element? first = elemList.Where(e => e.CategoryOf64() == (long)BuiltInCategory.OST_DetailComponents).FirstOrDefault();
      // Kept in a field because ZoomToElementsBoundingBox reads it later. It is overwritten on
      // every call.
      hasDetailComponents = first is not null;

      // First check the owner view of the element. The best case would be that one element share the same owner view.
      HashSet<ElementId> ownerIds;
      // View-specific elements can only be shown in their owner view, so that view is tried before
      // any search.
      FetchElementOwnerIds(elemList, out ownerIds);
      if (ownerIds.Count > 0) {
        if (ZoomToElementOwnerView(ownerIds, elemList, allowElementSelection))
          return true;
      }

      // Second check the view where the element can be find.
      List<BuiltInCategory>? cats;
      HashSet<ElementId>? levelIds;
      FetchElementFilterData(elemList, out cats, out levelIds);

      // Check the current active view of a document.
      List<View> activeViews = GetActiveViews();
      // Check the active views.
      if (FindViewAndZoom(activeViews, levelIds, elemList, cats, ids, allowElementSelection))
        return true;

      // Check the other open view
      ElementId activeViewId = document.ActiveView.Id;
      // The active view was already tested above and is skipped here.
      List<View> openViews = GetOpenViews(activeViewId);
      if (FindViewAndZoom(openViews, levelIds, elemList, cats, ids, allowElementSelection))
        return true;

      // Get all the view instances that are in the document.
      List<View> allowedViews;
      List<View> templateViews;
      GetViews(out allowedViews, out templateViews);

      FilteredViewData? res;
      if (!ShowUI(allowedViews, templateViews, out res))
        return true;

      // Relies on ShowUI setting res whenever it returns true.
      if (res!.ViewSelectionType == ViewSelectionType.automatic) {
        bool result = false;
        // StopProgress runs in finally so the progress display ends even if the search throws.
        try {
          StartProgress();
          result = FindViewAndZoom(res.FilteredViews, levelIds, elemList, cats, ids, allowElementSelection);
        }
        finally {
          StopProgress();
        }
        return result;
      }
      else {
        return ZoomToSelectedView(res.SelectedViewId, cats, elemList, ids, allowElementSelection);
      }
    }

    public List<View> GetActiveViews() {
      List<View> views = new List<View>();
      View? activeView = UiDocument.ActiveView;
      if (activeView is null)
        return views;

      // Check if the view type of the active view is in the list of allowed view types.
      if (IsViewTypeAllowed(activeView.ViewType))
        views.Add(activeView);
      return views;
    }

    /// <summary>
    /// This method initializes some class member variables.
    /// </summary>
    /// <param name="normalZoomMargin_m">The zoom margin around the elements to zoom to for normal cases.</param>
    /// <param name="bigBoundingBoxZoomMargin_m">The zoom margin around the elements to zoom to for cases in which
    /// the bounding box of the elements is bigger than the value of <c>limitForBigBB</c> parameter.<c>BigBoundingBoxZoomMargin_m</c> 
    /// allows the zoom margin to be changed depending on the size of the bounding box.</param>
    /// <param name="limitForBigBB">The limit value that allow to distinguich the change of zoom margin.</param>
    private void Init(UIDocument uiDoc, double normalZoomMargin_m, double bigBoundingBoxZoomMargin_m, double limitForBigBB) {
      UiDocument = uiDoc;
      document = uiDoc.Document;
      NormalZoomMargin_m = normalZoomMargin_m;
      BigBoundingBoxZoomMargin_m = bigBoundingBoxZoomMargin_m;
      LimitForBigBoundingBox_m = limitForBigBB;
      hasDetailComponents = false;
      allowedViewTypes = new HashSet<ViewType>();
      InitAllowedViewTypes();
    }

    private void InitAllowedViewTypes() {
      allowedViewTypes = new HashSet<ViewType>();
      allowedViewTypes.Add(ViewType.FloorPlan);
      allowedViewTypes.Add(ViewType.CeilingPlan);
      allowedViewTypes.Add(ViewType.DraftingView);
      allowedViewTypes.Add(ViewType.Section);
      allowedViewTypes.Add(ViewType.ThreeD);
    }

    private bool IsViewTypeAllowed(ViewType viewType) {
      return allowedViewTypes.Contains(viewType);
    }

    private void GetViews(out List<View> allowedViews, out List<View> templateViews) {
      allowedViews = new List<View>();
      templateViews = new List<View>();

      // Only views of the allowed types are fetched. Templates are split off for the dialog.
      List<View>? views = ElementIter.ViewInstances(document, BuiltInCategory.OST_Views, allowedViewTypes, true);
      if (views is null)
        return;

      foreach (View view in views) {
        if (!view.IsTemplate)
          allowedViews.Add(view);
        else
          templateViews.Add(view);
      }
    }

    private List<View> GetOpenViews(ElementId ignoreViewId) {
      IList<UIView> openUiViews = UiDocument.GetOpenUIViews();
      List<View> openViews = new List<View>();
      foreach (UIView uiView in openUiViews) {
        if (!(uiView.ViewId).Equals(ignoreViewId)) {
          Element? elem = document.GetElement(uiView.ViewId);
          if (elem is not null) {
            // Assumes every open UI view id resolves to a View.
            View view = (View)elem;
            if (IsViewTypeAllowed(view.ViewType))
              openViews.Add(view);
          }
        }
      }
      return openViews;
    }

    private void ActivateNewViewAndZoom(View view, List<Element> elems, bool allowElementSelection) {
      // Activate the found view.
      if (UiDocument.ActiveView == null || ElemId.GetValue(UiDocument.ActiveView.Id) != ElemId.GetValue(view.Id))
        UiDocument.ActiveView = view;
      // Pumps the Windows Forms message queue so the view switch is processed before the zoom
      // looks up the view's UIView.
      Application.DoEvents();

      // The zoom runs after activation because it needs the view to be open.
      ZoomToElementsBoundingBox(view, elems);

      if (allowElementSelection) {
        // Clearing first leaves exactly the zoomed elements selected.
        UiDocument.Selection.ClearSelection();
        UiDocument.Selection.AddToSelection(elems);
      }
    }

    // Fetch the owner view ids from a list of elements.
    private void FetchElementOwnerIds(List<Element> elems, out HashSet<ElementId> ownerIds) {
      ownerIds = new HashSet<ElementId>();
      foreach (Element elem in elems) {
        // Model elements report InvalidElementId as their owner. So the set can be non-empty
        // without any view-specific element, and that id does not resolve to a View below.
        if (elem is not null && elem.IsValidObject && elem.OwnerViewId != null)
          ownerIds.Add(elem.OwnerViewId);
      }
    }

    // Find the BuiltInCategory of the view filter. Add also the placed levels or the level domain.
    private void FetchElementFilterData(List<Element> elems, out List<BuiltInCategory>? cats, out HashSet<ElementId>? levelIds) {
      cats = new List<BuiltInCategory>();
      levelIds = new HashSet<ElementId>();
      List<Level>? levels = null;
      foreach (Element elem in elems) {
        if (elem is not null && elem.IsValidObject) {
          // Collect the categories. Needed for ValueProviders and View Filters.
          long catId = elem.CategoryOf64();

          // Collect the level domain if exist or the placed level.
          Level? level = elem.Level();
          if (level is not null)
            levelIds.Add(level.Id);
          else {
            XYZ? location = elem.LocationPoint();
            if (location is not null) {
              // Get all levels from file if there are none.
              if (levels is null)
                levels = ElementIter.Levels(document);

              // Elements without a level are assigned the level matching the Z of their location
              // point. This level set drives the view ordering.
              level = document.SolveLevelOfElevation(levels, location.Z);
              if (level is not null)
                levelIds.Add(level.Id);
            }
          }
          BuiltInCategory cat = (BuiltInCategory)catId;
          // One entry is added per valid element, so the list can hold duplicates.
          cats.Add(cat);
        }
      }
    }

    private bool ZoomToElementOwnerView(HashSet<ElementId> ownerIds, List<Element> elements, bool allowElementSelection) {
      if (ownerIds.Count == 0)
        return false;

      // HashSet order is unspecified, so when elements belong to several owner views, which view
      // is chosen is not predictable.
      foreach (ElementId id in ownerIds) {
        Element? elem = document.GetElement(id);
        if (elem is not null) {
          View? view = elem as View;
          if (view is not null && IsViewTypeAllowed(view.ViewType)) {
            // Elements owned by other views are left out. Elements without an owner view are added
            // next, so model elements appear together with this view's annotations.
            List<Element> elems = elements.Where(e => e.OwnerViewId is not null && e.OwnerViewId == view.Id).ToList();
            if (elems != null && elems.Count > 0) {
              List<Element> elemsWithOutOwner = elements.Where(e => ((e.OwnerViewId is null) ||
                e.OwnerViewId is not null && e.OwnerViewId == ElementId.InvalidElementId)).ToList();
              if (elemsWithOutOwner != null && elemsWithOutOwner.Count > 0)
                elems.AddRange(elemsWithOutOwner);
              ActivateNewViewAndZoom(view, elems, allowElementSelection);
              return true;
            }
          }
        }
      }
      return false;
    }

    private bool ZoomToSelectedView(ElementId selectedViewId, List<BuiltInCategory>? cats, List<Element> elements,
      List<ElementId> ids, bool allowElementSelection) {
      Element? elem = document.GetElement(selectedViewId);
      if (elem is null)
        return false;

      // The cast throws if the selected id is not a view.
      View? selView = (View?)elem;
      ElementIdSetFilter idFilter = new ElementIdSetFilter(ids);
      List<Element>? elems = GetElementsInstancesVisibleInView(selectedViewId, cats, idFilter);
      if (elems is not null && elems.Count > 0 && selView is not null) {
        ActivateNewViewAndZoom(selView, elems, allowElementSelection);
        return true;
      }
      return false;
    }

    private List<XYZ> GetElementPositions(List<Element> elems) {
      List<XYZ> pts = new List<XYZ>();
      foreach (Element elem in elems) {
        if (elem is not null && elem.IsValidObject) {
          // The Revit DirectShape element type has not a location. Thus choose the bounding box corner points instead.
          if (elem is DirectShape) {
            BoundingBoxXYZ? bb3D = elem.get_BoundingBox(null);
            if (bb3D is not null) {
              BoundingBox bb = new BoundingBox(bb3D);
              pts.AddRange(bb.CornerPoints());
            }
          }
          else {
            XYZ? pt = elem.LocationPoint();
            // Location points at the origin are skipped.
            if (pt is not null && !pt.IsZeroLength())
              pts.Add(pt);
          }
        }
      }
      return pts;
    }

    private List<BoundingBox> GetElementBoundingBox(List<Element> elems) {
      List<BoundingBox> pts = new List<BoundingBox>();
      foreach (Element elem in elems) {
        if (elem is not null && elem.IsValidObject) {
          // A null view gives the model bounding box, independent of any view's crop or
          // visibility.
          BoundingBoxXYZ? bb3D = elem.get_BoundingBox(null);
          if (bb3D is not null) {
            BoundingBox bb = new BoundingBox(bb3D);
            pts.Add(bb);
          }
        }
      }
      return pts;
    }

    private bool FindViewAndZoom(List<View> filteredViews, HashSet<ElementId>? levelIds, List<Element> elemList,
      List<BuiltInCategory>? cats, List<ElementId> ids, bool allowElementSelection) {
      // Find the order to compare the view types and the levels.
      ViewTypeComparer viewTypeComparer = new ViewTypeComparer();
      ViewLevelComparer viewLevelComparer = new ViewLevelComparer(levelIds);
      // Views are sorted first by view type and then by how their level relates to the element
      // levels. The first view showing at least one element wins.
      List<View> vsOrdered = filteredViews.OrderBy(v => v, viewTypeComparer).ThenBy(s => s, viewLevelComparer).ToList();
      List<BoundingBox> elemBBs = GetElementBoundingBox(elemList);
      ElementIdSetFilter idFilter = new ElementIdSetFilter(ids);
      foreach (View view in vsOrdered) {
        // Section and drafting views are not tested against the element boxes. If no element has a
        // bounding box, every view is tried. In all cases, the view-scoped collector below
        // decides.
        if (elemBBs == null || elemBBs.Count <= 0 || view.ViewType == ViewType.Section || view.ViewType == ViewType.DraftingView || view.IntersectsBoundingBox(elemBBs)) {
          List<Element>? elemsInViewRange = GetElementsInstancesVisibleInView(view.Id, cats, idFilter);
          if (elemsInViewRange is not null && elemsInViewRange.Count > 0) {
            // Only the elements the collector found in this view are zoomed and selected, which
            // may be fewer than requested.
            ActivateNewViewAndZoom(view, elemsInViewRange, allowElementSelection);
            return true;
          }
        }
      }
      return false;
    }

    private void ZoomToElementsBoundingBox(View view, List<Element> elements) {
      // With no bounding box the view stays activated but unzoomed.
      BoundingBox? bb = GetBoundigBoxOfElements(view, elements);
      if (bb is null)
        return;

      // The bounding box is in Revit internal units (feet), so its extents are converted to metres
      // to compare them with the metre-based margin properties.
      double xLen = UnitUtils.ConvertFromInternalUnits(bb.MaxX - bb.MinX, UnitTypeId.Meters);
      double yLen = UnitUtils.ConvertFromInternalUnits(bb.MaxY - bb.MinY, UnitTypeId.Meters);

      // Compute the zoom margin.
      double zoomMargin = 0;
      // If NormalZoomMargin_m is zero or negative, the margin stays zero even for big boxes. A
      // non-positive BigBoundingBoxZoomMargin_m also gives zero for big boxes.
      if (NormalZoomMargin_m > 0) {
        // Despite the name, this is the longer horizontal side, not the diagonal. With the default
        // values, a 12 m by 4 m box exceeds the 10 m limit and gets a 1 m margin, while a 5 m by 3
        // m box gets 3 m.
        double diag = xLen > yLen ? xLen : yLen;
        if (diag > LimitForBigBoundingBox_m) {
          if (BigBoundingBoxZoomMargin_m > 0)
            zoomMargin = BigBoundingBoxZoomMargin_m;
        }
        else
          zoomMargin = NormalZoomMargin_m;
      }

      // Convert the zoom margin to feet for the Revit UI.
      zoomMargin = UnitUtils.ConvertToInternalUnits(zoomMargin, UnitTypeId.Meters);

      // Scale down the zoom margin if the element to be zoom is a detail component.
      if (hasDetailComponents)
        zoomMargin /= 50;

      // The margin is applied to Z as well, so 3D views also get room above and below.
      XYZ pt1 = new XYZ(bb.MinX - zoomMargin, bb.MinY - zoomMargin, bb.MinZ - zoomMargin);
      XYZ pt2 = new XYZ(bb.MaxX + zoomMargin, bb.MaxY + zoomMargin, bb.MaxZ + zoomMargin);

      // Zoom to the bounding box.
      UIView? uiView = view.UiView();
      // UiView is null when the view is not open, and then no zoom happens.
      if (uiView is not null)
        uiView.ZoomAndCenterRectangle(pt1, pt2);
    }

    // Collects the non-type elements visible in a view that match the categories and the element ids.
    private List<Element>? GetElementsInstancesVisibleInView(ElementId selectedViewId, List<BuiltInCategory>? cats, ElementIdSetFilter idFilter) {
      ElementMulticategoryFilter catFilter = new ElementMulticategoryFilter(cats);
      // A collector scoped to a view returns only elements visible in that view.
      FilteredElementCollector fElemsInView = new FilteredElementCollector(document, selectedViewId);
      return fElemsInView.WhereElementIsNotElementType().WherePasses(catFilter).WherePasses(idFilter).ToList();
    }
  }
}
