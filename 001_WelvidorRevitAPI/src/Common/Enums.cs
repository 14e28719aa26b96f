/*
 * Enumerations for the scope of an element selection and for horizontal and vertical
 * justification; the first member of each has the value zero.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Common
{
    public enum SelectionRange
    {
        Branch,
        Network,
        All,
        Selection,
        PreSelection,
        System,
        CurrentView
    }

    public enum HorizontalJustification
    {
        Center,
        Left,
        Right
    }

    public enum VerticalJustification
    {
        Middle,
        Bottom,
        Top
    }
}
