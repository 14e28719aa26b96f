/*
 * Bit flags for window configuration, where NoConf is zero and position restore is bit one.
 */
using System;

namespace Welvidor.WPFAPI.Views.Utils
{
    [Flags]
    public enum WindowConfigurationFLags
    {
        NoConf = 0,
        PositionRestoreEnabled = 0x01,
    }
}
