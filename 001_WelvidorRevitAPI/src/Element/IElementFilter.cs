/*
 * Contract for a predicate that decides whether a Revit element is accepted.
 */
using Autodesk.Revit.DB;


namespace Welvidor.RevitAPI.Element
{
    public interface IElementFilter
    {
        bool AllowsElement(Autodesk.Revit.DB.Element element);
    }
}
