// Stand-in for Revit's API: the element classes that the project reads, as plain objects holding what the
// host would hold. Each area of the stand-in adds its members in partial classes of its own files.
// Revit can't be had here.
namespace Autodesk.Revit.DB
{
    public partial class Instance : Element { }
    public partial class FamilyInstance : Instance { }
    public partial class FamilySymbol : ElementType { }
    public partial class Family : Element { }
    public partial class Level : Element { }
    public partial class Grid : Element { }
    public partial class Phase : Element { }
    public partial class View : Element { }
    public partial class ViewPlan : View { }
    public partial class View3D : View { }
    public partial class ViewSection : View { }
    public partial class ViewDrafting : View { }
    public partial class GraphicsStyle : Element { }
    public partial class MEPCurve : HostObject { }
    public partial class MEPSystem : Element { }
    public partial class MEPSystemType : ElementType { }
    public partial class CurveElement : Element { }
    public partial class DetailCurve : CurveElement { }
    public partial class ModelCurve : CurveElement { }
    public partial class RevitLinkInstance : Instance { }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class Pipe : MEPCurve { }
    public partial class PipingSystem : MEPSystem { }
    public partial class PipingSystemType : MEPSystemType { }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Duct : MEPCurve { }
    public partial class MechanicalSystem : MEPSystem { }
    public partial class MechanicalSystemType : MEPSystemType { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class ElectricalSystem : MEPSystem { }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public partial class DataStorage : Element { }
}

namespace Autodesk.Revit.DB.IFC
{
    public static partial class ExportUtils { }
}

namespace Autodesk.Revit.UI.Selection
{
    public partial class Selection { }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural }
}
