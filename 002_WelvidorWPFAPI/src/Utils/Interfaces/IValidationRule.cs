namespace Welvidor.WPFAPI.Utils.Interfaces
{
	/// <summary>
	/// Contravariant in T, so a rule for a base type accepts derived values.
	/// </summary>
	public interface IValidationRule<in T>
	{
		/// <summary>
		/// Validate value
		/// </summary>
		/// <returns>True if validation passed, false otherwise</returns>
		bool Validate(T val, out string error);
	}
}
