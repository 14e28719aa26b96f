/*
 * Provides settable text strings for a dialog, named after its header, information texts, filter
 * and selection group boxes and options, filtered-views box, and OK and Cancel buttons.
 */
namespace Welvidor.WPFAPI.Utils.Interfaces
{
	public interface ILocalizationProvider
	{
		string Header { get; set; }

		string InformationGroupBox { get; set; }
		string InformationText1 { get; set; }
		string InformationText2 { get; set; }
		string InformationText3 { get; set; }

		string FilterGroupBox { get; set; }
		string FilterByNameText { get; set; }
		string FilterByViewTypesText { get; set; }
		string FilterByTemplateViews { get; set; }


		string SelectionsGroupBox { get; set; }
		string AutomaticViewSelectionText { get; set; }
		string SelectedViewText { get; set; }


		string FilteredViewsGroupBox { get; set; }

		string OkButton { get; set; }
		string CancelButton { get; set; }
	}
}
