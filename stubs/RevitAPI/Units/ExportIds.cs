// Stand-in for Revit's API (Autodesk.Revit.DB): the project information element and IFC export ids.
// An element's export id is its unique id's GUID with the element id mixed into the last four bytes; an id
// that names no element (the project, site and building ids) mixes into the document's own GUID.
// Revit can't be had here.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>The element that holds the project's parameters.</summary>
    public partial class ProjectInfo : Element { }

    public partial class Document
    {
        /// <summary>The project information (host side: settable; none in a new document).</summary>
        public ProjectInfo ProjectInformation { get; set; }
    }
}

namespace Autodesk.Revit.DB.IFC
{
    public static partial class ExportUtils
    {
        public static Guid GetExportId(Document document, ElementId elementId)
        {
            var element = document.GetElement(elementId);
            var bytes = (element != null ? new Guid(element.UniqueId.Substring(0, 36)) : document.GetGBXMLDocumentId()).ToByteArray();
            var id = (uint)elementId.Value;
            for (int i = 0; i < 4; i++) bytes[15 - i] ^= (byte)(id >> (8 * i));
            return new Guid(bytes);
        }
    }
}
