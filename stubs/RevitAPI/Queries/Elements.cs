// Stand-in for Revit's API: what the element queries read of elements, types, views, systems and the document.
// Plain state set on the host side (public setters where Revit would set it itself). Revit can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        private ElementId typeId = ElementId.InvalidElementId;
        private readonly HashSet<Guid> schemaGuids = new HashSet<Guid>();

        public ElementId GetTypeId() => typeId;
        public ElementId ChangeTypeId(ElementId typeId) { this.typeId = typeId; return Id; }

        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
        public WorksetId WorksetId { get; set; } = new WorksetId(0);

        public IList<Guid> GetEntitySchemaGuids() => schemaGuids.ToList();
        /// <summary>Host side: the element holds data of the schema.</summary>
        public void AddEntitySchema(Guid schemaGuid) => schemaGuids.Add(schemaGuid);
    }

    public partial class WorksetId : IEquatable<WorksetId>
    {
        public WorksetId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public bool Equals(WorksetId other) => other is not null && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as WorksetId);
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(WorksetId a, WorksetId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(WorksetId a, WorksetId b) => !(a == b);
    }

    public partial class FamilyInstance
    {
        public FamilySymbol Symbol { get => Document?.GetElement(GetTypeId()) as FamilySymbol; set => ChangeTypeId(value.Id); }
        public Element Host { get; set; }
    }

    public partial class FamilySymbol { public Family Family { get; set; } }
    public partial class HostObject : Element { }
    public partial class SpatialElement : Element { }

    public partial class Group : Element
    {
        /// <summary>Host side: the ids of the group's members.</summary>
        public List<ElementId> MemberIds { get; } = new List<ElementId>();
        public ICollection<ElementId> GetMemberIds() => MemberIds.ToList();
    }

    public enum ViewDiscipline { Mechanical, Plumbing }

    public partial class View
    {
        public bool IsTemplate { get; set; }
    }

    public partial class GraphicsStyle { public Category GraphicsStyleCategory { get; set; } }

    public enum ElementTypeGroup { LinearDimensionType, AngularDimensionType }
    public enum DimensionStyleType { Linear, Angular, LinearFixed }

    public partial class ElementType
    {
        protected ElementTypeGroup typeGroup;
        public ElementTypeGroup GetElementTypeGroup() => typeGroup;
    }

    public partial class DimensionType : ElementType
    {
        public DimensionType(DimensionStyleType styleType, ElementTypeGroup typeGroup) { StyleType = styleType; this.typeGroup = typeGroup; }
        public DimensionStyleType StyleType { get; }
    }

    public partial class MEPSystemType { public MEPSystemClassification SystemClassification { get; set; } }

    /// <summary>The MEP side of a family instance.</summary>
    public partial class MEPModel
    {
        /// <summary>The circuits fed from the owner (their base equipment).</summary>
        public ISet<ElectricalSystem> GetElectricalSystems() =>
            new HashSet<ElectricalSystem>(ConnectorManager.Owner.Document.Elements.OfType<ElectricalSystem>().Where(s => s.BaseEquipment == ConnectorManager.Owner));
    }

    public partial class Document
    {
        public ApplicationServices.Application Application { get; set; }

        /// <summary>Host side: elements that another user holds in a workshared model.</summary>
        public ISet<ElementId> ElementsBorrowedByOthers { get; } = new HashSet<ElementId>();
        public bool PermissionToEditElement(ElementId id) => !ElementsBorrowedByOthers.Contains(id);

        public bool IsDefaultElementTypeIdValid(ElementTypeGroup defaultTypeId, ElementId typeId) =>
            GetElement(typeId) is ElementType t && t.GetElementTypeGroup() == defaultTypeId;
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application { public DB.DocumentSet Documents { get; } = new DB.DocumentSet(); }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class MechanicalSystem { public DuctSystemType SystemType { get; set; } }
    public partial class Space : SpatialElement { }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class PipingSystem { public PipeSystemType SystemType { get; set; } }
}
