/*
 * Contract for a type that exposes dimension data which can be read and replaced.
 */
namespace Welvidor.RevitAPI.Common
{
    public interface IDimensional
    {
        DimensionData Dimensions { get; set; }
    }
}
