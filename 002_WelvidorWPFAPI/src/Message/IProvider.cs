namespace Welvidor.WPFAPI.Message
{
	/// <summary>
	/// Interface that can be used by the class that needs to provide request/response -like services
	/// where there can be one(1) provider and multiple receivers 
	/// </summary>
	public interface IProvider<out TOut, in TIn>: IMessageTarget
	{
		/// <summary>
		/// Covariant result and contravariant input allow broader assignment.
		/// </summary>
		TOut Provide(TIn o);
	}
}
