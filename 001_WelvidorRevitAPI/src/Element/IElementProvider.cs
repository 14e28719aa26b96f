/*
 * Contract for a source that yields a sequence of Revit elements.
 */
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Element
{
    public interface IElementProvider
    {
        IEnumerable<Autodesk.Revit.DB.Element> Elements { get; }
    }
}
