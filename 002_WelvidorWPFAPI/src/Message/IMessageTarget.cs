namespace Welvidor.WPFAPI.Message
{
	/// <summary>
	/// Marks the message senders and receivers of the Messenger
	/// </summary>
	public interface IMessageTarget
	{
	}
}
