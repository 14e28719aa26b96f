using Welvidor.WPFAPI.ViewModels.Interfaces;

namespace Welvidor.WPFAPI.ViewModels
{   /// <summary>
    /// Base class for a modeless non modal window. Typically used for tools.
    /// </summary>
    public class ModelessWindowVM : WindowVM, IModelessWindowVM
    {
        #region Implementation

        /// <summary>
        /// Called by a hosting window whenever shown, hidden, or closed.
        /// </summary>
        /// <param name="isVisible">True, if window has been shown.</param>
        public void OnWindowVisibilityChanged(bool isVisible)
        {   if(isVisible)
            {   if(this.IsWindowLoaded)
                {   this.InUse = true;
                    // A show after loading clears any earlier interruption, while a show before
                    // the window has loaded leaves both InUse and Interrupted unchanged.
                    this.Interrupted = false;
                }
            }
            else // Hidden or closed.
            {   this.InUse = false;
            }
        }
        #endregion Implementation
    }
}
