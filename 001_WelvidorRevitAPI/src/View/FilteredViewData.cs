using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.View
{
    public class FilteredViewData
    {
        /// <summary>
        /// Nothing is initialized here: FilteredViews and SelectedViewId stay null until the caller
        /// sets them, so consumers must check before enumerating or using them.
        /// </summary>
        public FilteredViewData() { }
        /// <summary>
        /// Views filtered by 
        /// </summary>
        public List<Autodesk.Revit.DB.View> FilteredViews { get; set; }
        
        /// <summary>
        /// Indication of how the views were selected. This can be used as a restriction/constraint for 
        /// now valid view ids.
        /// </summary>
        public ViewSelectionType ViewSelectionType { get; set; }

        /// <summary>
        /// any selected view ID from the filtered list. This will be valid only if filtered views are provided.
        /// if unvalid ID is provided, the view id will be set to null after filtering process(in case, view list is
        /// empty after filtering).
        /// </summary>
        public Autodesk.Revit.DB.ElementId SelectedViewId { get; set; }
    }
}
