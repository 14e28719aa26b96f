/*
 * Visibility states numbered from one, so NotDefined is 1, Visible is 2 and Hidden is 3.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.FamilyDocument
{
    public enum ElementVisibility
    {
        NotDefined = 1,
        Visible,
        Hidden
    }
}
