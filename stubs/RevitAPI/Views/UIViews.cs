// Stand-in for Revit's API (Autodesk.Revit.UI): the active view, the open view windows with their zoom, and the
// selection. Revit can't be had here. The document holds them, so that every UIDocument of it sees the same ones.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        internal List<Autodesk.Revit.UI.UIView> OpenUIViews { get; } = new List<Autodesk.Revit.UI.UIView>();
        internal Autodesk.Revit.UI.Selection.Selection Selection { get; } = new Autodesk.Revit.UI.Selection.Selection();

        public View ActiveView { get; internal set; }
    }
}

namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        /// <summary>Setting it opens the view in a window of its own when it is not open yet, as Revit does.</summary>
        public View ActiveView
        {
            get => Document.ActiveView;
            set
            {
                if (!Document.OpenUIViews.Any(v => v.ViewId == value.Id))
                    Document.OpenUIViews.Add(new UIView(value));
                Document.ActiveView = value;
            }
        }

        public Autodesk.Revit.UI.Selection.Selection Selection => Document.Selection;

        public IList<UIView> GetOpenUIViews() => Document.OpenUIViews.ToList();
    }

    /// <summary>A view's window: its rectangle on screen and the model corners it is zoomed to.</summary>
    public partial class UIView
    {
        private readonly Rectangle window = new Rectangle(0, 0, 1200, 800);
        private XYZ zoomMin, zoomMax;

        internal UIView(View view)
        {
            ViewId = view.Id;
            zoomMin = view.CropBox.Min;
            zoomMax = view.CropBox.Max;
        }

        public ElementId ViewId { get; }

        public Rectangle GetWindowRectangle() => new Rectangle(window);

        /// <summary>The bottom-left and top-right corners of what the window shows, in model coordinates.</summary>
        public IList<XYZ> GetZoomCorners() => new List<XYZ> { zoomMin, zoomMax };

        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2)
        {
            zoomMin = viewCorner1;
            zoomMax = viewCorner2;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public partial class Selection
    {
        private List<ElementId> ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => ids.ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) => ids = elementIds.ToList();
        public void ClearSelection() => ids.Clear();
    }
}
