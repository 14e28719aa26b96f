namespace Welvidor.WPFAPI.Message
{
	/// <summary>
	/// Generic message for use with the Mvvm Messenger system
	/// </summary>
	/// <typeparam name="T">User specified message type</typeparam>
	public class GenericMessage<T> : MessageBase
	{
		/// <summary>
		/// Content publicly accessible
		/// </summary>
		public T Content { get; private set; }

		#region Constructors

		/// <summary>
		/// Creates a new GenericMessage object
		/// </summary>
		public GenericMessage(object s, T content)
			: base(s)
		{
			// Content is set only here; the sender goes to MessageBase.
			Content = content;
		}

		#endregion
	}
}
