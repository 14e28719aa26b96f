/*
 * Override kinds as hex values: None is zero and ProjectionLineColor is one.
 */
namespace Welvidor.RevitAPI.Element
{
    public enum OverrideType
    {
        None = 0x0000,
        ProjectionLineColor = 0x0001
    }
}
