namespace Welvidor.WPFAPI.Message
{
	/// <summary>
	/// Base class of the messages sent through the Messenger
	/// </summary>
	public class MessageBase
	{
		/// <summary>
		/// The object that sent the message
		/// </summary>
		public object Sender { get; private set; }

		/// <summary>
		/// The sender is stored as given and may be null.
		/// </summary>
		public MessageBase(object s)
		{
			Sender = s;
		}
	}
}
