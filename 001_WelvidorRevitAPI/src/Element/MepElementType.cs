using System;
using System.Linq;

namespace Welvidor.RevitAPI.Element;

/// <summary>
/// Mechanical, Electrical and Plumbing (MEP) element type.
/// </summary>
public class MepElementType
{
    /// <summary>
    /// Initialization predicated on element type and information about its connector profile type.
    /// </summary>
    /// <param name="element">Element type to initialize from.</param>
    /// <param name="fetchConnectorData">Whether to fetch connector data (expensive).</param>
    /// <exception cref="System.ArgumentException">Element can't be null.</exception>
    /// <exception cref="System.InvalidOperationException">Element cannot be casted as FamilySymbol.</exception>
    public MepElementType(Autodesk.Revit.DB.ElementType element, bool fetchConnectorData)
    {
        // The null check runs before anything else, so no property is set when it throws.
        if (element is null)
        {
            throw new ArgumentException("Element can't be null.", nameof(element));
        }

        TypeElement = element;

        // Initialize connector type data
        HasRoundConnector = false;
        HasRectangularConnector = false;
        HasOvalConnector = false;
        EndConnectorCount = 0;
        // Invalid stays when no connector is marked primary, or when connector data is not
        // fetched.
        PrimaryConnectorShape = Autodesk.Revit.DB.ConnectorProfileType.Invalid;

        if (fetchConnectorData)
        {
            // Only a FamilySymbol can be placed, so other element types throw here, but only when
            // connector data is requested.
            if (element is not Autodesk.Revit.DB.FamilySymbol type)
            {
                throw new InvalidOperationException("Element cannot be casted as FamilySymbol");
            }

            // Connectors are read from a temporary instance placed at the origin. This modifies
            // the document, so the caller must have an open transaction.
            Autodesk.Revit.DB.FamilyInstance inst = element.Document.NewFamilyInstance(new Autodesk.Revit.DB.XYZ(0, 0, 0), type, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            // Regenerate before reading connectors so the new instance's MEP model is populated.
            element.Document.Regenerate();

            // Need to fetch type element refreshed
            if (inst is not null)
            {
                // An instance with no MEP model or connector manager gives an empty set, so the
                // defaults stay: no shape flags, zero count, Invalid shape.
                Autodesk.Revit.DB.ConnectorSet cs = inst.MEPModel?.ConnectorManager?.Connectors ?? new Autodesk.Revit.DB.ConnectorSet();
                foreach (Autodesk.Revit.DB.Connector c in cs)
                {
                    // Only End connectors are counted and set shape flags. Several flags can be
                    // true at once.
                    if (c.ConnectorType == Autodesk.Revit.DB.ConnectorType.End)
                    {
                        EndConnectorCount++;
                    }

                    if (c.ConnectorType == Autodesk.Revit.DB.ConnectorType.End &&
                        c.Shape == Autodesk.Revit.DB.ConnectorProfileType.Round)
                    {
                        HasRoundConnector = true;
                    }
                    else if (c.ConnectorType == Autodesk.Revit.DB.ConnectorType.End &&
                        c.Shape == Autodesk.Revit.DB.ConnectorProfileType.Rectangular)
                    {
                        HasRectangularConnector = true;
                    }
                    else if (c.ConnectorType == Autodesk.Revit.DB.ConnectorType.End &&
                        c.Shape == Autodesk.Revit.DB.ConnectorProfileType.Oval)
                    {
                        HasOvalConnector = true;
                    }

                    // The primary shape is taken from any connector type, not only End. If several
                    // connectors report primary, the last one wins.
                    Autodesk.Revit.DB.MEPConnectorInfo info = c.GetMEPConnectorInfo();
                    if (info.IsPrimary)
                    {
                        PrimaryConnectorShape = c.Shape;
                    }
                }

                // Remove element and regenerate
                _ = element.Document.Delete(inst.Id);
            }

            // This regenerate runs even when no instance was created.
            element.Document.Regenerate();
        }
    }
    /// <summary>
    /// Whether type element has round connector.
    /// </summary>
    public bool HasRoundConnector
    {
        get;
        private set;
    }
    /// <summary>
    /// Whether type element has rectangular connector.
    /// </summary>
    public bool HasRectangularConnector
    {
        get;
        private set;
    }
    /// <summary>
    /// Whether type element has oval connector.
    /// </summary>
    public bool HasOvalConnector
    {
        get;
        private set;
    }
    /// <summary>
    /// Type element.
    /// </summary>
    public Autodesk.Revit.DB.ElementType TypeElement
    {
        get;
        private set;
    }
    /// <summary>
    /// Count of end connectors.
    /// </summary>
    public int EndConnectorCount
    {
        get;
        private set;
    }
    /// <summary>
    /// Primary connector shape of type element.
    /// </summary>
    public Autodesk.Revit.DB.ConnectorProfileType PrimaryConnectorShape
    {
        get;
        private set;
    }
    /// <summary>
    /// Connection type description e.g. HO=Hub &amp; Other, MM=Male &amp; Male.
    /// </summary>
    public string ConnectionTypeDesc
    {
        // The description strings are never set by the constructor and stay null until assigned.
        get; set;
    }
    /// <summary>
    /// Length description e.g. Fixed Length, Adjustable Length.
    /// </summary>
    public string LengthDesc
    {
        get; set;
    }
    /// <summary>
    /// Shape description of the connection type e.g. The primary hub connection is round (RD) and the secondary hub
    /// connection is octagonal (OT).
    /// </summary>
    public string ShapeDesc
    {
        get; set;
    }
    /// <summary>
    /// Alignment description e.g. Concentric (CC), Bottom Elevation Aligned (BE) etcetera.
    /// </summary>
    public string AlignmentDesc
    {
        get; set;
    }
}
