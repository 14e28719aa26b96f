namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// Compares two connector identifiers by one of their properties
    /// </summary>
    public interface IConnectorComparer
    {
        /// <summary>
        /// Returns 0 when the identifiers match
        /// </summary>
        int Compare(IConnectorIdentifier id1, IConnectorIdentifier id2);
    }
}
