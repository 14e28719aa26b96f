using Autodesk.Revit.DB;


namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// Helper class for comparing connector integer id's
    /// </summary>
    public class ConnectorIdComparer : IConnectorComparer
    {
        /// <summary>
        /// Implementation for comparing two connectors
        /// </summary>
        /// <param name="id1"></param>
        /// <param name="id2"></param>
        /// <returns></returns>
        public virtual int Compare(IConnectorIdentifier id1, IConnectorIdentifier id2)
        {
            // Ordering follows the connector Id: 0 when equal, 1 when id1 is larger, -1 otherwise,
            // so the result can be used for sorting.
            if (id1.Id == id2.Id)
                return 0;

            else if (id1.Id > id2.Id)
                return 1;

            return -1;
        }
    }
}
