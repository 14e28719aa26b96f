/*
 * Tests a zoom manager that finds a view showing given elements, activates it and zooms to their
 * combined bounding box plus a margin, optionally selecting them. It tries the active view first,
 * then other open views, and only then a picker, which PickingZoomManager replaces with a fixed
 * answer and a call count. Each test gets two floor plans, at levels 0 and 30, each seeing 4 ft
 * up, and a 3D view. Boxes between z 0 and 2 are therefore seen only by plan1 and the 3D view.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.View;
using Xunit;

namespace Welvidor.Tests.RevitAPI
{
    using View = Autodesk.Revit.DB.View;

    public class ZoomTests
    {
        // the add-in's side: its view picker answers what the test sets
        private class PickingZoomManager(UIDocument uiDoc) : ZoomManager(uiDoc)
        {
            public FilteredViewData Answer { get; set; }
            public int Shown { get; private set; }

            /// <summary>
            /// Returns false, as a cancelled picker does, whenever no answer is set.
            /// </summary>
            protected override bool ShowUI(List<View> allowedViews, List<View> templateViews, out FilteredViewData filteredViews)
            {
                Shown++;
                filteredViews = Answer;
                return Answer != null;
            }

            protected override void StartProgress() { }
            protected override void StopProgress() { }
        }

        /// <summary>
        /// Margins in feet: 3 m and 1 m divided by 0.3048 m per foot.
        /// </summary>
        private const double NormalMarginFt = 3 / 0.3048, BigMarginFt = 1 / 0.3048;
        private readonly Document doc = new Document();
        private readonly UIDocument uiDoc;
        private readonly ViewPlan plan1, plan2;
        private readonly View3D view3D;

        public ZoomTests()
        {
            uiDoc = new UIDocument(doc);
            plan1 = Plan(doc.AddElement(new Level { Elevation = 0 }));
            plan2 = Plan(doc.AddElement(new Level { Elevation = 30 }));
            view3D = doc.AddElement(new View3D { ViewType = ViewType.ThreeD });
        }

        // a plan seeing from its level up to 4 ft above it
        private ViewPlan Plan(Level level)
        {
            var plan = doc.AddElement(new ViewPlan { ViewType = ViewType.FloorPlan, GenLevel = level });
            foreach (var p in new[] { PlanViewPlane.TopClipPlane, PlanViewPlane.CutPlane, PlanViewPlane.BottomClipPlane, PlanViewPlane.ViewDepthPlane })
                plan.GetViewRange().SetLevelId(p, level.Id);
            plan.GetViewRange().SetOffset(PlanViewPlane.CutPlane, 4);
            plan.GetViewRange().SetOffset(PlanViewPlane.TopClipPlane, 4);
            return plan;
        }

        private Autodesk.Revit.DB.Element Box(XYZ min, XYZ max, BuiltInCategory cat = BuiltInCategory.OST_MechanicalEquipment)
        {
            var e = doc.AddElement(new FamilyInstance { Category = Category.GetCategory(doc, cat) });
            e.SetBoundingBox(new BoundingBoxXYZ { Min = min, Max = max });
            return e;
        }

        private List<Autodesk.Revit.DB.Element> TwoBoxes() =>
            [Box(XYZ.Zero, new XYZ(1, 1, 1)), Box(new XYZ(4, 2, 0), new XYZ(5, 3, 2))];

        private static void ZoomedAround(View view, XYZ min, XYZ max, double margin)
        {
            // Corner 0 must be the lowest corner minus the margin on every axis, and corner 1 the
            // highest plus it.
            IList<XYZ> corners = view.UiView().GetZoomCorners();
            var m = new XYZ(margin, margin, margin);
            Assert.True(corners[0].IsAlmostEqualTo(min - m, 1e-6), corners[0].ToString());
            Assert.True(corners[1].IsAlmostEqualTo(max + m, 1e-6), corners[1].ToString());
        }

        [Fact]
        public void ZoomsToTwoElementsInTheActiveViewAndSelectsThem()
        {
            var elems = TwoBoxes();
            uiDoc.ActiveView = plan1;
            var zoom = new PickingZoomManager(uiDoc);

            Assert.True(zoom.ZoomToElements(elems, true));
            Assert.Same(plan1, uiDoc.ActiveView);
            ZoomedAround(plan1, XYZ.Zero, new XYZ(5, 3, 2), NormalMarginFt);
            // Passing true selects the zoomed elements; the picker is never needed since plan1
            // already shows them.
            Assert.Equal(elems.Select(e => e.Id), uiDoc.Selection.GetElementIds());
            Assert.Equal(0, zoom.Shown);
        }

        [Fact]
        public void ZoomsInAnotherOpenViewWhenTheActiveOneMissesThem()
        {
            var elems = TwoBoxes();
            uiDoc.ActiveView = plan1;
            // Activating plan1 first leaves it open behind plan2, whose range 30..34 misses the
            // boxes, so the manager switches back to plan1.
            uiDoc.ActiveView = plan2;

            // The ids overload with false zooms without selecting.
            Assert.True(new PickingZoomManager(uiDoc).ZoomToElements(elems.Select(e => e.Id).ToList(), false));
            Assert.Same(plan1, uiDoc.ActiveView);
            ZoomedAround(plan1, XYZ.Zero, new XYZ(5, 3, 2), NormalMarginFt);
            Assert.Empty(uiDoc.Selection.GetElementIds());
        }

        [Theory]
        [InlineData(ViewSelectionType.selected)]
        [InlineData(ViewSelectionType.automatic)]
        public void ZoomsInTheViewThePickerGivesWhenNoOpenViewShowsThem(ViewSelectionType how)
        {
            var elems = TwoBoxes();
            uiDoc.ActiveView = plan2;
            // plan1 was never opened, so no open view shows the boxes and the picker is asked; its
            // chosen 3D view is used whether the choice was selected or automatic.
            var zoom = new PickingZoomManager(uiDoc)
            {
                Answer = new FilteredViewData { ViewSelectionType = how, SelectedViewId = view3D.Id, FilteredViews = [plan2, view3D] },
            };

            Assert.True(zoom.ZoomToElements(elems, true));
            Assert.Equal(1, zoom.Shown);
            Assert.Same(view3D, uiDoc.ActiveView);
            ZoomedAround(view3D, XYZ.Zero, new XYZ(5, 3, 2), NormalMarginFt);
            Assert.Equal(2, uiDoc.Selection.GetElementIds().Count);
        }

        [Fact]
        public void NothingZoomedWhenThePickerIsCancelledOrNoElementGiven()
        {
            uiDoc.ActiveView = plan2;
            var zoom = new PickingZoomManager(uiDoc);
            // An empty element list zooms nothing and returns false.
            Assert.False(zoom.ZoomToElements(new List<Autodesk.Revit.DB.Element>(), true));
            // With no answer set the picker counts as cancelled, and neither the active view nor
            // the selection changes.
            Assert.True(zoom.ZoomToElements(TwoBoxes(), true));
            Assert.Same(plan2, uiDoc.ActiveView);
            Assert.Empty(uiDoc.Selection.GetElementIds());
        }

        // a box wider than the limit (10 m) gets the big margin; detail components a fiftieth of the normal one, in their own view
        [Theory]
        [InlineData(40.0, false, BigMarginFt)]
        [InlineData(5.0, true, NormalMarginFt / 50)]
        public void ZoomMarginFollowsBoxSizeAndDetailComponents(double width, bool detail, double margin)
        {
            var elem = Box(XYZ.Zero, new XYZ(width, 1, 1), detail ? BuiltInCategory.OST_DetailComponents : BuiltInCategory.OST_MechanicalEquipment);
            // The detail component belongs to plan1, and although plan1 was never opened it is
            // zoomed there.
            if (detail) elem.OwnerViewId = plan1.Id;
            uiDoc.ActiveView = detail ? plan2 : plan1;

            // 40 ft is about 12.2 m, over the 10 m limit, so the 1 m margin applies; the 5 ft
            // detail component gets the 3 m margin divided by 50.
            Assert.True(new PickingZoomManager(uiDoc).ZoomToElements([elem], false));
            Assert.Same(plan1, uiDoc.ActiveView);
            ZoomedAround(plan1, XYZ.Zero, new XYZ(width, 1, 1), margin);
        }
    }
}
