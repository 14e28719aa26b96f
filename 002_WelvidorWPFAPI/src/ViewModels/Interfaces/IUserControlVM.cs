/*
 * A user control view model with a loaded flag and a load callback.
 */
namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public interface IUserControlVM
	{
		bool IsLoaded { get; set; }

		void OnControlLoaded();
	}
}
