/*
 * Modal dialog state: an open flag, an int result, a title and a host window; ModalDlgVMResult
 * numbers None, OK and Cancel from 0 to 2.
 */
using System.Windows;

namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	public interface IModalDlgVM
	{
		bool IsOpen { get; set; }
		int DialogResult { get; set; }
		string Tittle { get; set; }
		Window HostWindow { get; set; }
	}
}

namespace Welvidor.WPFAPI.ViewModels
{
	public enum ModalDlgVMResult
	{
		None = 0,
		OK = 1,
		Cancel = 2,
	}
}
