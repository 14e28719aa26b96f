using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;

namespace Welvidor.RevitAPI.IFC
{
    using Document = Autodesk.Revit.DB.Document;
    /// <summary>
    /// The ElementIfcGuidMap class defines a map of all element id to their Ifc
    /// unique identifier. The map can be built to all elements in a document, or
    /// all elements in a built-in category.
    /// </summary>
    public class ElementIfcGuidMap
    {
        /// <summary>
        /// Keys compare ordinally, which matters because GlobalIds use both upper and lower case
        /// letters.
        /// </summary>
        private Dictionary<string, ElementId> elementIfcGuidMap;
        private Document document;

        /// <summary>
        /// Class constructor that builds the IFC Guid to Element map
        /// </summary>
        /// <param name="doc">Document</param>
        public ElementIfcGuidMap(Document doc)
        {
            // The map is a snapshot taken here; elements added or removed later are not reflected.
            document = doc;
            elementIfcGuidMap = new Dictionary<string, ElementId>();
            List<Autodesk.Revit.DB.Element> elements = ElementIter.ElementInstances(doc);
            foreach (var element in elements)
            {
                // Dictionary.Add throws ArgumentException if two elements yield the same GlobalId,
                // and that aborts construction.
                elementIfcGuidMap.Add(IfcGuid.IfcGUID(element), element.Id);
            }
        }

        /// <summary>
        /// Class constructor that builds the IFC Guid to Element map to
        /// elements in a built-in category
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="category">Built-in category</param>
        public ElementIfcGuidMap(Document doc, BuiltInCategory category)
        {
            document = doc;
            elementIfcGuidMap = new Dictionary<string, ElementId>();
            List<Autodesk.Revit.DB.Element> elements = ElementIter.ElementInstances(doc, category);
            foreach (var element in elements)
            {
                elementIfcGuidMap.Add(IfcGuid.IfcGUID(element), element.Id);
            }
        }

        /// <summary>
        /// GetElementId returns an element id by its IFC Guid reference.
        /// </summary>
        /// <param name="ifcGuid">Element IFC Guid reference</param>
        /// <returns>ElementId</returns>
        public ElementId GetElementId(string ifcGuid)
        {
            ElementId id = null;
            // Returns null for an unknown GlobalId. A null ifcGuid makes TryGetValue throw
            // ArgumentNullException.
            if (elementIfcGuidMap.TryGetValue(ifcGuid, out id))
            {
                return id;
            }

            return null;
        }

        /// <summary>
        /// GetElement returns an Element by its IFC Guid reference.
        /// </summary>
        /// <param name="ifcGuid">Element IFC Guid reference</param>
        /// <returns>Element</returns>
        public Autodesk.Revit.DB.Element GetElement(string ifcGuid)
        {
            ElementId id = null;
            if (elementIfcGuidMap.TryGetValue(ifcGuid, out id))
            {
                // The id is resolved against the stored document at call time, not when the map
                // was built.
                return document.GetElement(id);
            }

            return null;
        }
    }
}
