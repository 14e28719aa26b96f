// Stand-in for Revit's API: what the element queries read of elements, types, views, systems and the document.
// Plain state set on the host side (public setters where Revit would set it itself). Revit can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        private readonly HashSet<Guid> schemaGuids = new HashSet<Guid>();

        public WorksetId WorksetId { get; set; } = new WorksetId(0);

        public IList<Guid> GetEntitySchemaGuids() => schemaGuids.ToList();
        /// <summary>Host side: the element holds data of the schema.</summary>
        public void AddEntitySchema(Guid schemaGuid) => schemaGuids.Add(schemaGuid);
    }

    public partial class HostObject : Element { }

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

    public partial class GraphicsStyle
    {
        public GraphicsStyle() { }
        /// <summary>Host side: the style of a category's lines.</summary>
        public GraphicsStyle(Category graphicsStyleCategory) { GraphicsStyleCategory = graphicsStyleCategory; }
    }

    public enum ElementTypeGroup { LinearDimensionType, AngularDimensionType }

    public partial class ElementType
    {
        protected ElementTypeGroup typeGroup;
        public ElementTypeGroup GetElementTypeGroup() => typeGroup;
    }

    public partial class DimensionType : ElementType
    {
        /// <summary>Host side: a dimension type of the style, in a group of element types.</summary>
        public DimensionType(DimensionStyleType styleType, ElementTypeGroup typeGroup) : this(styleType) { this.typeGroup = typeGroup; }
    }

    public partial class MEPSystemType { public MEPSystemClassification SystemClassification { get; set; } }

    /// <summary>The MEP side of a family instance.</summary>
    public partial class MEPModel
    {
        /// <summary>The circuits that the instance is in or that it feeds as their panel.</summary>
        public ISet<ElectricalSystem> GetElectricalSystems()
        {
            var owner = ConnectorManager.Owner;
            return new HashSet<ElectricalSystem>(owner.Document.Elements.OfType<ElectricalSystem>()
                .Where(s => s.BaseEquipment == owner || s.Members.Contains(owner)));
        }
    }

    public partial class Document
    {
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
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class PipingSystem { public PipeSystemType SystemType { get; set; } }
}
