/*
 * A view model that writes its data back to the model and returns a bool result.
 */
namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public interface IModelDataSynchronizableVM
	{
		bool SynchToModel();
	}
}
