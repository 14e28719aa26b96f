// Stand-in for Revit's API (Autodesk.Revit.DB): ids of elements in this document or in a linked one, the link
// instance's document, and the ordering of element ids. Revit can't be had here.
namespace Autodesk.Revit.DB
{
    /// <summary>An element of the host document, or an element of a link's document through its link instance.</summary>
    public partial class LinkElementId
    {
        public LinkElementId(ElementId hostElementId) : this(hostElementId, ElementId.InvalidElementId, ElementId.InvalidElementId) { }
        public LinkElementId(ElementId linkInstanceId, ElementId linkedElementId) : this(ElementId.InvalidElementId, linkInstanceId, linkedElementId) { }

        private LinkElementId(ElementId hostElementId, ElementId linkInstanceId, ElementId linkedElementId)
        {
            HostElementId = hostElementId;
            LinkInstanceId = linkInstanceId;
            LinkedElementId = linkedElementId;
        }

        public ElementId HostElementId { get; }
        public ElementId LinkInstanceId { get; }
        public ElementId LinkedElementId { get; }
    }

    public partial class RevitLinkInstance
    {
        /// <summary>Host side: the linked document, or null while the link is not loaded.</summary>
        public RevitLinkInstance(Document linkDocument = null) { this.linkDocument = linkDocument; }

        private readonly Document linkDocument;

        public Document GetLinkDocument() => linkDocument;
    }

    public partial class ElementId
    {
        public int Compare(ElementId id) => CompareTo(id);
    }
}
