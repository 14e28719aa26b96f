// Stand-in for Revit's API (Autodesk.Revit.UI): the running application and its documents. Revit can't be had here.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
    }

    public partial class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
    }
}
