/*
 * A view model holding a settable filter condition of type T.
 */
namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public interface IFilterableVM<T>
	{
		T FilterCondition { get; set; }
	}
}
