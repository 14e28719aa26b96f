// Stand-in for Revit's API (Autodesk.Revit.DB): views (kind, directions, crop and section boxes, plan view ranges,
// sketch plane, template control) and which elements a view shows. Revit can't be had here.
// Host side: views are made with new ViewPlan { ViewType = …, GenLevel = … } and Document.AddElement.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType { Undefined, FloorPlan, CeilingPlan, ThreeD, Section, DraftingView, ProjectBrowser, SystemBrowser, Internal }

    public enum PlanViewPlane { TopClipPlane, CutPlane, BottomClipPlane, ViewDepthPlane }

    public partial class View
    {
        private ICollection<ElementId> nonControlledTemplateParameterIds = new List<ElementId>();

        public ViewType ViewType { get; set; }
        public Level GenLevel { get; set; }
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;
        public XYZ RightDirection { get; set; } = XYZ.BasisX;
        public XYZ UpDirection { get; set; } = XYZ.BasisY;
        public SketchPlane SketchPlane { get; set; }
        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;
        public bool CropBoxActive { get; set; }
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();

        public ICollection<ElementId> GetNonControlledTemplateParameterIds() => nonControlledTemplateParameterIds.ToList();
        public void SetNonControlledTemplateParameterIds(ICollection<ElementId> ids) => nonControlledTemplateParameterIds = ids.ToList();

        /// <summary>
        /// The elements the view shows: its own elements; and model elements (not views) whose boxes meet the
        /// view's range (worked out once a pass), except in a drafting view.
        /// </summary>
        internal IEnumerable<Element> Shown(IEnumerable<Element> elements)
        {
            Outline range = null;
            foreach (var element in elements)
            {
                if (element.OwnerViewId == Id) yield return element;
                else if (element.OwnerViewId == ElementId.InvalidElementId && !(element is View) && ViewType != ViewType.DraftingView
                    && element.get_BoundingBox(null) is BoundingBoxXYZ box && (range ??= Range()).Intersects(InModel(box), 0)) yield return element;
            }
        }

        /// <summary>The part of the model the view shows: its crop box when active, else all.</summary>
        internal virtual Outline Range() => CropBoxActive ? InModel(CropBox) : Everything();

        internal static Outline Everything() =>
            new Outline(new XYZ(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity),
                new XYZ(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity));

        /// <summary>The axis-aligned outline around a box's corners, its transform applied.</summary>
        internal static Outline InModel(BoundingBoxXYZ box)
        {
            var corners = new List<XYZ>();
            foreach (double x in new[] { box.Min.X, box.Max.X })
                foreach (double y in new[] { box.Min.Y, box.Max.Y })
                    foreach (double z in new[] { box.Min.Z, box.Max.Z })
                        corners.Add((box.Transform ?? Transform.Identity).OfPoint(new XYZ(x, y, z)));
            return new Outline(new XYZ(corners.Min(p => p.X), corners.Min(p => p.Y), corners.Min(p => p.Z)),
                new XYZ(corners.Max(p => p.X), corners.Max(p => p.Y), corners.Max(p => p.Z)));
        }
    }

    public partial class ViewPlan
    {
        private PlanViewRange viewRange = new PlanViewRange();

        public PlanViewRange GetViewRange() => viewRange;

        /// <summary>The crop box (when active) across, and heights from the lowest to the highest plane of the view range.</summary>
        internal override Outline Range()
        {
            Outline across = base.Range();
            var heights = new[] { PlanViewPlane.TopClipPlane, PlanViewPlane.CutPlane, PlanViewPlane.BottomClipPlane, PlanViewPlane.ViewDepthPlane }
                .Select(Elevation).ToList();
            return new Outline(new XYZ(across.MinimumPoint.X, across.MinimumPoint.Y, heights.Min()),
                new XYZ(across.MaximumPoint.X, across.MaximumPoint.Y, heights.Max()));
        }

        private double Elevation(PlanViewPlane plane)
        {
            ElementId levelId = viewRange.GetLevelId(plane);
            if (Document.GetElement(levelId) is Level level) return level.ProjectElevation + viewRange.GetOffset(plane);
            if (levelId == PlanViewRange.Unlimited || levelId == PlanViewRange.LevelAbove || levelId == PlanViewRange.LevelBelow)
                return plane == PlanViewPlane.ViewDepthPlane || plane == PlanViewPlane.BottomClipPlane ? double.NegativeInfinity : double.PositiveInfinity;
            return (GenLevel?.ProjectElevation ?? 0) + viewRange.GetOffset(plane);
        }
    }

    public partial class View3D
    {
        private BoundingBoxXYZ sectionBox = new BoundingBoxXYZ();

        public bool IsSectionBoxActive { get; set; }
        public BoundingBoxXYZ GetSectionBox() => sectionBox;
        public void SetSectionBox(BoundingBoxXYZ box) { sectionBox = box; IsSectionBoxActive = true; }

        /// <summary>The section box when active, else all.</summary>
        internal override Outline Range() => IsSectionBoxActive ? InModel(sectionBox) : Everything();
    }

    /// <summary>A plan view's range: for each plane the level it is measured from and the offset above it.</summary>
    public partial class PlanViewRange
    {
        private readonly Dictionary<PlanViewPlane, ElementId> levelIds = new Dictionary<PlanViewPlane, ElementId>();
        private readonly Dictionary<PlanViewPlane, double> offsets = new Dictionary<PlanViewPlane, double>();

        public static ElementId Unlimited { get; } = new ElementId(-2L);
        public static ElementId LevelAbove { get; } = new ElementId(-3L);
        public static ElementId LevelBelow { get; } = new ElementId(-4L);

        public ElementId GetLevelId(PlanViewPlane plane) => levelIds.TryGetValue(plane, out var id) ? id : ElementId.InvalidElementId;
        public void SetLevelId(PlanViewPlane plane, ElementId levelId) => levelIds[plane] = levelId;
        public double GetOffset(PlanViewPlane plane) => offsets.TryGetValue(plane, out var o) ? o : 0.0;
        public void SetOffset(PlanViewPlane plane, double offset) => offsets[plane] = offset;
    }

    public partial class SketchPlane : Element
    {
        private Plane plane;

        public static SketchPlane Create(Document document, Plane plane) => document.AddElement(new SketchPlane { plane = plane });
        public Plane GetPlane() => plane;
    }

    public partial class Plane
    {
        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) => new Plane(basisX.CrossProduct(basisY), origin, basisX);
    }

    // Element members that views read (owner view, box); the element queries define them too.
    public partial class Element
    {
        private BoundingBoxXYZ boundingBox;

        public BoundingBoxXYZ get_BoundingBox(View view) => boundingBox;
        /// <summary>Host side: the element's box in the model.</summary>
        public void SetBoundingBox(BoundingBoxXYZ box) => boundingBox = box;
    }
}
