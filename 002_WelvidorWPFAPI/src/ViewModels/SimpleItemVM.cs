using Welvidor.WPFAPI.ViewModels.Interfaces;

namespace Welvidor.WPFAPI.ViewModels
{
	/// <summary>
	/// Base of the view models of list items
	/// </summary>
	public class SimpleItemVM : VMBase, IItemVM
	{
		public bool IsSelected
		{
			get { return PropertyValue(() => IsSelected); }
			set { SetPropertyValue(() => IsSelected, value); }
		}

		/// <summary>
		/// Order of the item, see PriorityComparer
		/// </summary>
		public int Priority
		{
			// Stored in the base class dictionary. It reads 0 until set.
			get { return PropertyValue(() => Priority); }
			set { SetPropertyValue(() => Priority, value); }
		}
	}
}
