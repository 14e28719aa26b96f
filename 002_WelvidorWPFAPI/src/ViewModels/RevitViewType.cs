/*
 * View kinds whose values after undefined are distinct bits, so they can be OR-combined.
 */
namespace Welvidor.WPFAPI.ViewModels
{
	public enum RevitViewType
	{
		undefined = 0,
		floorPlan = 1,
		ceilingPlan = 2,
		draftingView = 4,
		sectionView = 8,
		threeD = 16,
	}
}
