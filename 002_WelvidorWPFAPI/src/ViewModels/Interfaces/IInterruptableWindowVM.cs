/*
 * A window view model with an interrupt command, an interrupt id and an interrupted flag.
 */
namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public interface IInterruptableWindowVM
	{
		System.Windows.Input.ICommand InterruptCommand { get; set; }
		int InterruptId { get; set; }
		bool Interrupted { get; set; }
	}
}
