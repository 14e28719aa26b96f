/*
 * A view model carrying a settable flag that marks a changed selection.
 */
namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public interface ISelectionObserverVM
	{
		bool SelectionHasChanged { get; set; }
	}
}
