/*
 * CloseMode lists the scopes of a close, and closeable view models expose a CloseCommand.
 */
using Welvidor.WPFAPI.Utils;

namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public enum CloseMode
	{
		CloseThis,
		CloseOthers,
		CloseAll,
	}
	public interface ICloseableVM
	{
		RelayCommand CloseCommand { get; }
	}
}
