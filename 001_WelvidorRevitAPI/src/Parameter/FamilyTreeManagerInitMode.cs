using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Element
{
    public enum FamilyTreeManagerInitMode
    {
        typeAndInstance,
        view
    }
}
