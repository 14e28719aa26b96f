using Autodesk.Revit.DB;


namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// Helper class for comparing connector properties
    /// </summary>
    public class ConnectorDirectionComparer : IConnectorComparer
    {
        /// <summary>
        /// Implementation for comparing 2 connector identifiers
        /// </summary>
        /// <param name="id1"></param>
        /// <param name="id2"></param>
        /// <returns></returns>
        public virtual int Compare(IConnectorIdentifier id1, IConnectorIdentifier id2)
        {
            // Only equality is decided here: any difference in direction gives 1 and never -1, so
            // the result carries no ordering.
            if (id1.Direction.IsAlmostEqualTo(id2.Direction))
                return 0;

            return 1;
        }
    }
}
