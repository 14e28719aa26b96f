/*
 * Auto-scroll choices are Disabled, Enabled and DisableOnUserAction, numbered 0 to 2.
 */
namespace Welvidor.WPFAPI.Utils
{
    public enum AutoScrollToCurrentItem
    {
        Disabled = 0,
        Enabled = 1,
        DisableOnUserAction = 2,
    }
}
