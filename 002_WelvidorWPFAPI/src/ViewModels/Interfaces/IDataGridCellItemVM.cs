using System;
using System.Collections.Generic;

namespace Welvidor.WPFAPI.ViewModels.Interfaces
{
	/// <summary>
	/// None is first, so the default edit type is None.
	/// </summary>
	public enum DataGridCellEditType
	{
		None,
		FreeDecimal,
		FreeNumber,
		FreeText,
		List,
		Boolean,
	}
	/// <summary>
	/// VM to be used for any item used as DataGrid cell item
	/// </summary>
	public interface IDataGridCellItemVM
	{
		DataGridCellEditType EditType { get; }
		bool IsReadOnly { get; } 
	}
}
