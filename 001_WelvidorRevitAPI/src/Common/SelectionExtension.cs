/*
 * Extends a Revit UI selection so that elements join it and the ids already selected are kept.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.Common
{
    public static class SelectionExtension
    {
        /// <summary>
        /// Adds the elements to what is selected.
        /// </summary>
        public static void AddToSelection(this Autodesk.Revit.UI.Selection.Selection selection, List<Autodesk.Revit.DB.Element> elements)
        {
            List<ElementId> ids = selection.GetElementIds().ToList();
            // Ids already selected are filtered out, so the selection gets no second copy of them.
            ids.AddRange(elements.Select(e => e.Id).Where(id => !ids.Contains(id)));
            selection.SetElementIds(ids);
        }
    }
}
