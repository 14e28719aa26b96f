/*
 * View selection modes, automatic or selected, with automatic as the zero value.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Welvidor.RevitAPI.View
{
    public enum ViewSelectionType
    {
        automatic,
        selected
    }
}
