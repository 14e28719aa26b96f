// Stand-in for Revit's API (Autodesk.Revit.DB): the least of a reference to an element that the placement forms
// read (the annotation area owns references), kept apart so that duplicates can be dropped. Revit can't be had here.
namespace Autodesk.Revit.DB
{
    public partial class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }
}
