using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.WPFAPI.Message
{
	/// <summary>
	/// Bare bones messenger
	/// </summary>
	public class Messenger
	{
		#region Members

		/// <summary>
		/// Created on first access to Default; the constructor is private, so this is the only
		/// instance.
		/// </summary>
		private static Messenger defaultMessenger;
		public static Messenger Default
		{
			get
			{
				if (defaultMessenger == null)
				{
					defaultMessenger = new Messenger();
				}
				return defaultMessenger;
			}
		}
		/// <summary>
		/// Uses MessageTargetComparer, so the set holds at most one provider per TOut/TIn pair.
		/// </summary>
		private readonly HashSet<IMessageTarget> providers;
		/// <summary>
		/// Each registration gets a fresh WeakReference key, so the same observer registered twice
		/// has two entries and receives each message twice.
		/// </summary>
		private readonly Dictionary<WeakReference, Action<object>> actions;
		private readonly MessageTargetComparer comparer = new MessageTargetComparer();

		#endregion Members

		#region Constructor

		private Messenger()
		{
			providers = new HashSet<IMessageTarget>(comparer);
			actions = new Dictionary<WeakReference, Action<object>>();
		}

		#endregion Constructor
		#region Senders and receivers

		/// <summary>
		/// Send message to subscribers that accept this type of messages
		/// </summary>
		/// <typeparam name="TMsg">Type of message to sent</typeparam>
		/// <param name="message">Message</param>
		public void Send<TMsg>(TMsg message) where TMsg : MessageBase
		{
			// The values are copied first so a handler that registers or unregisters during Send
			// does not modify the dictionary being enumerated. Every action runs; each one filters
			// by message type itself.
			actions.Values.ToList().ForEach(act => act(message));
		}

		/// <summary>
		/// Register new observer
		/// </summary>
		/// <typeparam name="TMsg">Type of message to accept</typeparam>
		/// <param name="observer">Target observing instance (the subscriber)</param>
		public void Register<TMsg>(IObserver<TMsg> observer) where TMsg : MessageBase
		{
			//when using weak references, we have to keep referring object alive, and use our own
			//weak referenc to ensure correct garbage collecion
			//otherwise, both our weak reference and an action created would be garbage collected

			var wr = new WeakReference(observer);

			// Messages of another type are ignored, as are messages for an observer that has been
			// collected.
			void act(object msg)
			{
				//type implicitlly wrong
				if (!(msg is TMsg m)) return;
				if (!wr.IsAlive) return;

				var o = wr.Target as IObserver<TMsg>;
				o?.HandleMessage(m);
			}
			actions.Add(wr, act);
		}

		/// <summary>
		/// Register new observer as target for different type of message. The target class
		/// does not need to implement the IOberser interface.
		/// </summary>
		/// <typeparam name="TMsg">Type of message to accept</typeparam>
		/// <param name="observer">Target observing instance (the subscriber)</param>
		public void Register<TMsg>(object observer, Action<TMsg> act) where TMsg : MessageBase
		{
			var wr = new WeakReference(observer);
			//an action on the observer itself is kept by its method only, as the action would keep the observer alive
			var method = act.Target == observer ? act.Method : null;
			if (method != null)
				act = null;

			void action(object msg)
			{
				var target = wr.Target;
				if (target != null && msg is TMsg castMsg)
					(act ?? (Action<TMsg>)Delegate.CreateDelegate(typeof(Action<TMsg>), target, method))(castMsg);
			}

			actions.Add(wr, action);
		}
		#endregion Senders and receivers

		#region Requesters and Providers

		public void Register<TOut, TIn>(IProvider<TOut, TIn> provider, bool overWrite = false)
		{
			// A different instance with the same type arguments counts as already registered.
			var registered = providers.Contains(provider);
			if (registered)
			{
				if (overWrite)
				{
					// Removal is needed first because HashSet.Add keeps the existing equal element
					// and ignores the new one.
					providers.Remove(provider);
				}
				else throw new InvalidOperationException("Cannot register similar provider twice");

			}
			providers.Add(provider);
		}
		#endregion Requesters and Providers




		#region Remove registration

		public void UnRegister(object observer)
		{
			// Entries whose target has been collected are removed as well, whatever observer is
			// passed.
			var referencesToRemove = actions.Keys.Where(wr => wr == null || wr.IsAlive ? wr.Target == observer : true);
			if (referencesToRemove != null)
			{
				// Keys are materialized before removal so the dictionary is not changed while the
				// query enumerates it.
				referencesToRemove.ToList().ForEach(key => actions.Remove(key));
			}

		}

		public void UnRegister<T>() where T : IMessageTarget
		{
			// Matches the exact runtime type only, so instances of types derived from T stay
			// registered; collected entries are removed too.
			var referencesToRemove = actions.Keys.Where(wr => wr == null || wr.IsAlive ? wr.Target?.GetType() == typeof(T) : true);
			if (referencesToRemove != null)
			{
				referencesToRemove.ToList().ForEach(key => actions.Remove(key));
			}

		}
		public void UnRegister<TOut, TIn>(IProvider<TOut, TIn> provider)
		{
			// Matching is by type arguments, so any registered provider with the same TOut/TIn
			// pair is removed, not only this instance.
			var registered = providers.Contains(provider);
			if (registered)
			{
				providers.Remove(provider);
			}

		}
		#endregion Remove registration

		/// <summary>
		/// Requests data
		/// </summary>
		/// <typeparam name="TOut">Type of data to receive</typeparam>
		/// <typeparam name="TIn">Type of data to pass to the provider</typeparam>
		/// <param name="inData">Data passed to the provider</param>
		/// <param name="outData">Data returned by the provider</param>
		/// <returns>True if a matching provider was found</returns>
		public bool TryRequest<TOut, TIn>(TIn inData, out TOut outData)
		{
			outData = default;
			// At most one provider can match, because the set holds one per type pair.
			var match = providers.Where(target =>
			{
				return comparer.EqualsWithTypes(target, new Type[] { typeof(TOut), typeof(TIn) });

			}).
			FirstOrDefault();

			if (match is IProvider<TOut, TIn> provider)
			{
				outData = provider.Provide(inData);
				return true;
			}
			return false;
		}

	}
}
