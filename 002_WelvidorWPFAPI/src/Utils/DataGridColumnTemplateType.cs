using System.Windows;

namespace Welvidor.WPFAPI.Utils
{
	public enum DataGridColumnTemplateType
	{
		/// <summary>
		/// Undef is 0, so an unset type reads as Undef.
		/// </summary>
		Undef = 0,
		Cell = 1,
		CellEdit = 2,
		Header = 3,
	}
}

namespace Welvidor.WPFAPI.Utils.Interfaces
{
	/// <summary>
	/// Provides methods to locate correct data template for DataGrid
	/// column at runtime
	/// </summary>
	public interface IDataGridTemplateProvider
	{
		/// <summary>
		/// The type chooses between cell, edit and header templates for the item.
		/// </summary>
		DataTemplate SelectTemplate(object item, DataGridColumnTemplateType type);
	}
}
