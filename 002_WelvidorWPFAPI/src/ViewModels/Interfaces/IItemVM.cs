/*
 * List item view models expose a settable selection flag through this.
 */
namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public interface IItemVM
	{
		bool IsSelected { get; set; }
	}
}
