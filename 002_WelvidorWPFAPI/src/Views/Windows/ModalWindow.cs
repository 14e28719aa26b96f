using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.WPFAPI.Views.Windows
{
	/// <summary>
	/// Window opened by the ModalDialogManager; shows its data context, a modal dialog view model.
	/// </summary>
	public class ModalWindow : Window
	{
		/// <summary>
		/// Shows UI of the external application: gets the window handle and the view model's
		/// ExternalDialogAction, returns the result for its ExternalDialogResult.
		/// </summary>
		public Func<IntPtr, object, int> ExternalUICallback { get; set; }

		public ModalWindow()
		{
			DataContextChanged += (s, e) =>
			{
				if (e.OldValue is INotifyPropertyChanged oldVM)
					oldVM.PropertyChanged -= OnVMPropertyChanged;
				if (e.NewValue is INotifyPropertyChanged newVM)
					newVM.PropertyChanged += OnVMPropertyChanged;
			};
		}

		private void OnVMPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != nameof(ModalDlgVM.ExecuteShowExternalUI) || sender is not ModalDlgVM vm
				|| !vm.ExecuteShowExternalUI || ExternalUICallback == null)
				return;

			vm.ExecuteShowExternalUI = false;
			vm.ExternalDialogResult = ExternalUICallback(new WindowInteropHelper(this).Handle, vm.ExternalDialogAction);
		}
	}
}
