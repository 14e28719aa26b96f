using System.Collections.Generic;

using Welvidor.WPFAPI.ViewModels.Utils;

namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	/// <summary>
	/// IRestorable is implemented by classes that allow user to 
	/// save configuration so that it can be restored on next time
	/// </summary>
	public interface IRestorableVM
	{
		bool RestorableUserConfigEnabled { get; }
		string RestorableUserConfigVersion { get; }

		/// <summary>
		/// The version string is supplied together with the state being applied.
		/// </summary>
		void ApplyRestorableState(VMState state, string restorableVersion);
		VMState GetRestorableState();
	}

	public interface IRestorablePropertyHolder
	{
		List<string> RestorableProperties { get; }
	}

	/// <summary>
	/// Provides methods to convert user input to acceptable config values,
	/// usually string values
	/// </summary>
	public interface IRestorableValueBuilder
	{
		/// <summary>
		/// out requires the implementation to set restorableValue before returning.
		/// </summary>
		bool GetValueForConfig(object vmValue, out object restorableValue);
		/// <summary>
		/// With ref, the caller's current value is passed in and may be read or replaced.
		/// </summary>
		bool GetValueFromConfig(object configValue, ref object restorableValue);
	}
}
