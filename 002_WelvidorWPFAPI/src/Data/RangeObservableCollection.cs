using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Welvidor.WPFAPI.Data
{
	/// <summary>
	/// Provides observable collection with method to add range
	/// </summary>
	/// <typeparam name="T">Type of the items</typeparam>
	public class RangeObservableCollection<T> : ObservableCollection<T>
    {
		/// <summary>
		/// Only CollectionChanged is muted; Count and indexer property notifications still fire per
		/// item.
		/// </summary>
		private bool suppressNotification = false;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="enumerable"></param>
        public RangeObservableCollection(IEnumerable<T> enumerable) : base(enumerable)
        {
        }
		/// <summary>
		/// Ctor
		/// </summary>
        public RangeObservableCollection() : base()
        {
        }

		/// <summary>
		/// Add range of items
		/// </summary>
		/// <exception cref="ArgumentNullException"></exception>
		/// <param name="list"></param>
        public void AddRange(IEnumerable<T> list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            // finally restores notifications even if enumerating the list throws. In that case
            // items already added stay, and no Reset is raised.
            try
            {
                suppressNotification = true;

                foreach (var item in list)
                {
                    Add(item);
                }
            }
            finally
            {
                suppressNotification = false;
            }
            // One Reset replaces the per-item Add events and tells listeners to re-read the whole
            // list. It is raised even for an empty range.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!suppressNotification)
				base.OnCollectionChanged(e);
        }
    }
}
