/*
 * A control exposing a read-only filter condition and an event that fires when it changes.
 */
using System;

namespace Welvidor.WPFAPI.Views.Interfaces
{
	public interface IFilterControl<T>
	{
		event EventHandler FilterConditionChanged;

		T FilterCondition { get; }
	}
}
