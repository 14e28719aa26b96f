// Stand-in for Revit's API (Autodesk.Revit.DB): MEP connectors, their sets and managers, kept as plain objects.
// Two connectors joined by ConnectTo see each other in AllRefs. Revit can't be had here.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    [System.Flags]
    public enum ConnectorType { End = 1, Curve = 2, Physical = End | Curve, Logical = 4 }

    public enum Domain { DomainUndefined, DomainHvac, DomainPiping, DomainElectrical }

    /// <summary>The system kinds of all domains; each duct, pipe and electrical system type has the same number here.</summary>
    public enum MEPSystemClassification
    {
        UndefinedSystemClassification = 0,
        SupplyAir = 1, ReturnAir = 2, ExhaustAir = 3,
        SupplyHydronic = 4, ReturnHydronic = 5, DomesticColdWater = 6, Sanitary = 7,
        Data = 8, PowerCircuit = 9, Communication = 10, FireAlarm = 11, NurseCallSystem = 12, SecuritySystem = 13,
        TelephoneSystem = 14, SwitchSystem = 15, CallSystem = 16, DatacomSystem = 17,
    }

    public partial class MEPConnectorInfo
    {
        /// <summary>Host side: whether the connector is its family's primary one.</summary>
        public bool IsPrimary { get; set; }
    }

    public partial class Connector
    {
        private readonly List<Connector> refs = new List<Connector>();
        private readonly MEPConnectorInfo info = new MEPConnectorInfo();

        /// <summary>Host side: a connector at a point, facing a direction (its coordinate system's Z).</summary>
        public Connector(ConnectorType connectorType, Domain domain, ConnectorProfileType shape, XYZ origin, XYZ direction)
        {
            ConnectorType = connectorType;
            Domain = domain;
            Shape = shape;
            var z = direction.Normalize();
            var x = (System.Math.Abs(z.Z) > 0.9 ? XYZ.BasisX : XYZ.BasisZ).CrossProduct(z).Normalize();
            CoordinateSystem = Transform.Identity;
            CoordinateSystem.Origin = origin;
            CoordinateSystem.BasisX = x;
            CoordinateSystem.BasisY = z.CrossProduct(x);
            CoordinateSystem.BasisZ = z;
        }

        /// <summary>The connector's number within its owner.</summary>
        public int Id { get; internal set; }
        public Element Owner { get; internal set; }
        public bool IsValidObject => Owner != null && Owner.IsValidObject;
        public ConnectorType ConnectorType { get; }
        public Domain Domain { get; }
        public ConnectorProfileType Shape { get; }
        public Transform CoordinateSystem { get; }
        public XYZ Origin => CoordinateSystem.Origin;
        public double Radius { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public DuctSystemType DuctSystemType { get; set; }
        public PipeSystemType PipeSystemType { get; set; }
        public ElectricalSystemType ElectricalSystemType { get; set; }

        public MEPConnectorInfo GetMEPConnectorInfo() => info;

        /// <summary>The connectors joined to this one (of elements still in their document).</summary>
        public ConnectorSet AllRefs => new ConnectorSet(refs.Where(c => c.IsValidObject));

        public void ConnectTo(Connector connector)
        {
            if (!refs.Contains(connector)) refs.Add(connector);
            if (!connector.refs.Contains(this)) connector.refs.Add(this);
        }

        /// <summary>A copy of this connector moved by a vector, for an instance placed from its type.</summary>
        internal Connector CopyMovedBy(XYZ offset)
        {
            var copy = new Connector(ConnectorType, Domain, Shape, Origin + offset, CoordinateSystem.BasisZ)
            {
                Radius = Radius, Width = Width, Height = Height,
                DuctSystemType = DuctSystemType, PipeSystemType = PipeSystemType, ElectricalSystemType = ElectricalSystemType,
            };
            copy.info.IsPrimary = info.IsPrimary;
            return copy;
        }
    }

    public partial class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> connectors;
        public ConnectorSet() { connectors = new List<Connector>(); }
        internal ConnectorSet(IEnumerable<Connector> connectors) { this.connectors = connectors.ToList(); }
        public IEnumerator GetEnumerator() => connectors.GetEnumerator();
    }

    public partial class ConnectorManager
    {
        private readonly List<Connector> connectors = new List<Connector>();

        internal ConnectorManager(Element owner) { Owner = owner; }

        internal Element Owner { get; }
        public ConnectorSet Connectors => new ConnectorSet(connectors);

        /// <summary>Host side: gives the element a connector, numbered in the order they are added.</summary>
        public Connector Add(Connector connector)
        {
            connector.Id = connectors.Count;
            connector.Owner = Owner;
            connectors.Add(connector);
            return connector;
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType { UndefinedSystemType = 0, SupplyAir = 1, ReturnAir = 2, ExhaustAir = 3 }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType { UndefinedSystemType = 0, SupplyHydronic = 4, ReturnHydronic = 5, DomesticColdWater = 6, Sanitary = 7 }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum ElectricalSystemType
    {
        UndefinedSystemType = 0,
        Data = 8, PowerCircuit = 9, Communication = 10, FireAlarm = 11, NurseCallSystem = 12, SecuritySystem = 13,
        TelephoneSystem = 14, SwitchSystem = 15, CallSystem = 16, DatacomSystem = 17,
    }
}
