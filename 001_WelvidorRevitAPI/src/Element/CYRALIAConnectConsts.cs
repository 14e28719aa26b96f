namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// 1e-6 ft is about 0.0003 mm.
    /// </summary>
    public static class CYRALIAConnectConsts
    {
        /// <summary>
        /// Tolerance of length comparisons, in feet.
        /// </summary>
        public const double Eps = 1e-6;
    }
}
