/*
 * Window view model state kept in VMBase's name-keyed value store, so every setter raises
 * PropertyChanged. OnWindowLoaded sets IsWindowLoaded and OnWindowClosed clears it whatever the
 * result; overrides that skip the base call leave that flag stale.
 */
using Welvidor.WPFAPI.ViewModels.Interfaces;

namespace Welvidor.WPFAPI.ViewModels
{
	/// <summary>
	/// Base of the view models of windows
	/// </summary>
	public class WindowVM : VMBase, IWindowVM
	{
		public bool IsOpen
		{
			// Reads false until first set.
			get { return PropertyValue(() => IsOpen); }
			set { SetPropertyValue(() => IsOpen, value); }
		}

		public bool IsWindowLoaded
		{
			get { return PropertyValue(() => IsWindowLoaded); }
			set { SetPropertyValue(() => IsWindowLoaded, value); }
		}

		public bool InUse
		{
			get { return PropertyValue(() => InUse); }
			set { SetPropertyValue(() => InUse, value); }
		}

		public bool Interrupted
		{
			get { return PropertyValue(() => Interrupted); }
			set { SetPropertyValue(() => Interrupted, value); }
		}

		public virtual void OnWindowLoaded()
		{
			IsWindowLoaded = true;
		}

		public virtual void OnWindowClosed(bool result)
		{
			IsWindowLoaded = false;
		}
	}
}
