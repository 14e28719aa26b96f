// Stand-in for Revit's API (Autodesk.Revit.DB): the MEP side of elements (connector managers of curves, fabrication
// parts and family instances, systems and their elements, electrical circuits). Revit can't be had here.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.DB
{
    public partial class MEPCurve
    {
        private ConnectorManager connectorManager;
        public ConnectorManager ConnectorManager => connectorManager ??= new ConnectorManager(this);
    }

    public partial class FabricationPart : Element
    {
        private ConnectorManager connectorManager;
        public ConnectorManager ConnectorManager => connectorManager ??= new ConnectorManager(this);
    }

    public partial class MEPModel
    {
        internal MEPModel(FamilyInstance owner) { ConnectorManager = new ConnectorManager(owner); }

        public ConnectorManager ConnectorManager { get; }
    }

    public partial class FamilyInstance
    {
        /// <summary>The MEP side of an instance whose type has connectors, else null.</summary>
        public MEPModel MEPModel { get; internal set; }
        public XYZ HandOrientation { get; set; } = XYZ.BasisX;
        public XYZ FacingOrientation { get; set; } = XYZ.BasisY;
    }

    public partial class FamilySymbol
    {
        /// <summary>Host side: the connectors of the type's family, placed about the family's origin; each new instance gets copies.</summary>
        public IList<Connector> Connectors { get; } = new List<Connector>();
    }

    public partial class Document
    {
        /// <summary>Nothing to bring up to date: the stand-in keeps no derived state.</summary>
        public void Regenerate() { }
    }

    public partial class ElementSet : IEnumerable
    {
        private readonly List<Element> elements = new List<Element>();
        internal bool IsEmpty => elements.Count == 0;
        public bool Insert(Element element) { if (elements.Contains(element)) return false; elements.Add(element); return true; }
        internal bool Contains(Element element) => elements.Contains(element);
        public IEnumerator GetEnumerator() => elements.GetEnumerator();
    }

    public partial class MEPSystem
    {
        /// <summary>Host side: the elements of the system.</summary>
        public ElementSet Members { get; } = new ElementSet();
        public bool IsEmpty => Members.IsEmpty;

        public ElementSet Elements => IsValidObject ? Members
            : throw new Exceptions.InvalidOperationException("The system is no longer in its document.");
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum CircuitType { Normal, Spare, Space }

    public partial class ElectricalSystem
    {
        public ElectricalSystemType SystemType { get; set; }
        public CircuitType CircuitType { get; set; }
        public string CircuitNumber { get; set; }
        /// <summary>The panel that feeds the circuit.</summary>
        public FamilyInstance BaseEquipment { get; set; }
    }
}
