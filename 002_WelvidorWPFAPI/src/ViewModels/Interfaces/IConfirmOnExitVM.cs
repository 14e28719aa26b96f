/*
 * Lets a view model approve or refuse closing by OK or Cancel.
 */
namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public interface IConfirmOnExitVM
	{
		bool ConfirmOnOK();
		bool ConfirmOnCancel();

	}
}
