/*
 * A message target that handles messages of one MessageBase-derived type, T.
 */
using System;

namespace Welvidor.WPFAPI.Message
{
	public interface IObserver<T> : IMessageTarget where T: MessageBase
	{
		void HandleMessage(T msg);
	}
}
