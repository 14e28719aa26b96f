/*
 * A window view model that is called when its window loads and when it closes with a result.
 */
namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public interface IWindowVM
	{
		void OnWindowClosed(bool result);
		void OnWindowLoaded();
	}
}
