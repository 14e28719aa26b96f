using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welvidor.WPFAPI.Message
{
	/// <summary>
	/// Provides comparer for IMessageTarget objects
	/// </summary>
	public class MessageTargetComparer : IEqualityComparer<IMessageTarget>
	{
		public bool Equals(IMessageTarget x, IMessageTarget y)
		{
			// Only the IProvider type arguments are compared, so two different instances with the
			// same TOut/TIn pair are equal.
			var genericArguments = GenericArgumentsOf(y);
			return EqualsWithTypes(x, genericArguments);
		}
		public int GetHashCode(IMessageTarget obj)
		{
			if (obj == null)
				return 0;

			var genericArguments = GenericArgumentsOf(obj);
			if (genericArguments == null)
				return 0;

			// The sum does not depend on order, so providers with swapped type arguments share a
			// hash; SequenceEqual in EqualsWithTypes still tells them apart.
			return genericArguments.Aggregate(0, (h, g) => unchecked(h + g.GetHashCode()));
		}

		/// <summary>
		/// Compares two target objects
		/// </summary>
		/// <param name="x">Target to compare</param>
		/// <param name="types">List of types to compare with target types</param>
		/// <returns>True if equal</returns>
		/// <remarks>Since the types used implements IMessageTarget,
		/// the type checking is strict. After all, only message senders and receivers
		/// should be compared
		/// </remarks>
		public bool EqualsWithTypes(IMessageTarget x, Type[] types)
		{
			if (x == null)
				return false;
			if (types == null)
				return false;

			var xTypes = GenericArgumentsOf(x);

			if (xTypes == null || xTypes.Count() != types.Count())
				return false;

			return types.SequenceEqual(xTypes);
		}
		/// <summary>
		/// Collects the arguments of every IProvider&lt;,&gt; the runtime type implements, in
		/// interface order; a type implementing none yields an empty array, never null.
		/// </summary>
		private static Type[] GenericArgumentsOf(IMessageTarget x)
		{
			var list = new List<Type>();
			var types = x.GetType().GetInterfaces();
			foreach (var t in types)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IProvider<,>))
					list.AddRange(t.GetGenericArguments());
			}
			return list.ToArray();
		}
	}
}
