using Autodesk.Revit.DB;


namespace Welvidor.RevitAPI.Element
{
    using Document = Autodesk.Revit.DB.Document;

    /// <summary>
    /// Connector wrapper containing only identifier information for revit connector
    ///
    /// This wrapper contains only information useful for identifying hosted elements
    ///
    /// To speed things up, the class contains only immutable values. (Revit connector is
    /// quite heavy object and not designed for performance focused work. Depending of
    /// which element has been used to capture the connector, the connector object
    /// can contain large number of extra elements.)
    /// </summary>
    public class ConnectorIdentifier : IConnectorIdentifier
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectorIdentifier(int identifier, XYZ dir, XYZ loc)
        {
            // Values are taken as given. OwnerDocument and OwnerElementId stay null for
            // identifiers built this way, and IsValid is always true.
            Id = identifier;
            Direction = dir;
            Location = loc;
            IsValid = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="conn"></param>
        public ConnectorIdentifier(Connector conn)
        {
            Id = conn.Id;
            
            IsValid = conn.IsValidObject;
            if (conn.IsValidObject)
            {
                // If the coordinate system cannot be read, the identifier is marked invalid, but
                // Location and the owner below are still captured because the connector object
                // itself is valid.
                try
                {
                    Direction = conn.CoordinateSystem.BasisZ;
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException) 
                { 
                    //This really shouldn't happen, but let's make the tree construction fail-safe to avoid infinite loop crashes           
                    IsValid = false;
                }
            }

            // An invalid identifier always gets a zero direction vector rather than null.
            if (!IsValid)
            {
                Direction = new XYZ(0,0,0);
            }

            // For a connector object that is no longer valid, Location, OwnerDocument and
            // OwnerElementId stay null.
            if (!conn.IsValidObject)
            {
                return;
            }

            Location = conn.Origin;

            OwnerDocument = conn.Owner.Document;
            OwnerElementId = conn.Owner.Id;
        }


        /// <summary>
        /// Integer identifier of the connector
        /// </summary>
        public virtual int Id { get; }


        /// <summary>
        /// Get connector direction
        /// </summary>
        public virtual XYZ Direction { get; }


        /// <summary>
        /// Get connector location
        /// </summary>
        public virtual XYZ Location { get; }


        /// <summary>
        /// Owner element
        /// </summary>
        public ElementId OwnerElementId { get; set; }


        /// <summary>
        /// True if connector is valid
        /// </summary>
        public bool IsValid { get; }


        /// <summary>
        /// Owner document
        /// </summary>
        public Document OwnerDocument { get; }


        /// <summary>
        /// Comparer method
        /// </summary>
        /// <param name="id2"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        public virtual int CompareTo(ConnectorIdentifier id2, IConnectorComparer comparer)
        {
            // The ordering rule lives entirely in the comparer; this instance is always passed as
            // its first argument.
            return comparer.Compare(this, id2);
        }
    }
}
