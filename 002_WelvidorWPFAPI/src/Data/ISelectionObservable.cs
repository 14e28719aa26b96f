/*
 * Exposes selected items and raises SelectionChanged when the selection changes.
 */
using System;
using System.Collections.Generic;

namespace Welvidor.WPFAPI.Data
{
	public interface ISelectionObservable<T>
	{
		event EventHandler SelectionChanged;
		IList<T> SelectedItems { get; }
	}
}
