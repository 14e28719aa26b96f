/*
 * A handler that is notified, with a parameter, on entering and on leaving.
 */
namespace Welvidor.WPFAPI.Views.Interfaces
{
	public interface IEnterLeaveHandler
	{
		void OnLeave(object param);
		void OnEnter(object param);

	}
}
