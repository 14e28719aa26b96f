using Welvidor.WPFAPI.Utils.Interfaces;

namespace Welvidor.WPFAPI.Utils;

/// <summary>
/// Accepts values from min to max, both included.
/// </summary>
public class MinMaxValidationRule(double min, double max) : IValidationRule<double>
{
    public bool Validate(double val, out string error)
    {
        // Both bounds are inclusive: with min 0 and max 10, 0 and 10 pass and 10.5 fails. NaN
        // fails both comparisons and is rejected.
        var valid = val >= min && val <= max;
        error = valid ? string.Empty : $"Value must be between {min} and {max}";
        return valid;
    }
}
