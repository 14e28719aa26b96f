/*
 * A modeless window view model that is told when its window shows or hides.
 */
namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public interface IModelessWindowVM
	{
		void OnWindowVisibilityChanged(bool isVisible);
	}
}
