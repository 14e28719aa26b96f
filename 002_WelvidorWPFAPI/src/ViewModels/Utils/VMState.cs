using System.Collections.Generic;

namespace Welvidor.WPFAPI.ViewModels.Utils
{
	/// <summary>
	/// Saved state of a view model: values by property name
	/// </summary>
	public class VMState : Dictionary<string, object>
	{
	}
}
