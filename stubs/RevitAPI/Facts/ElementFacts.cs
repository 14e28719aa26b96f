// Stand-in for Revit's API (Autodesk.Revit.DB): what an element holds beside its identity — the phases it was
// created and demolished in, the host, space and room of a family instance, the reference level of an MEP curve,
// the host of an insulation, the transform of a fabrication part. Revit can't be had here.
namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;
        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;

        public bool CanHaveTypeAssigned() => !(this is ElementType) && GetTypeId() != ElementId.InvalidElementId;
    }

    public partial class FamilyInstance
    {
        public Element Host { get; set; }
        /// <summary>The space and the room the instance stands in (host side: set where Revit would find them).</summary>
        public Mechanical.Space Space { get; set; }
        public Architecture.Room Room { get; set; }
    }

    public partial class Level
    {
        /// <summary>The elevation above the project base point (the stand-in keeps levels on it).</summary>
        public double ProjectElevation => Elevation;
    }

    public partial class MEPCurve
    {
        public Level ReferenceLevel
        {
            get => Document?.GetElement(LevelId) as Level;
            set => LevelId = value?.Id ?? ElementId.InvalidElementId;
        }
    }

    public partial class SpatialElement : Element { }

    public partial class InsulationLiningBase : Element
    {
        public ElementId HostElementId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class DirectShape : Element { }

    public partial class FabricationPart : Element
    {
        /// <summary>Host side: the part's placement.</summary>
        public FabricationPart(Transform transform) { this.transform = transform; }

        private readonly Transform transform;

        public Transform GetTransform() => transform;
    }

    public enum PartType { Undefined, Normal, Elbow, Tee, Cross, Transition, Cap, Union }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space : SpatialElement { }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room : SpatialElement { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum WiringType { Arc, Chamfer }

    public partial class Wire : MEPCurve
    {
        public WiringType WiringType { get; set; }
    }
}
