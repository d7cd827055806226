using System;

namespace MachineInterface
{
    public enum etMachineStatus
    {
        /// <summary>
        /// Zero, so any unset status reads as Unknown.
        /// </summary>
        Unknown,            // Default (parse)
        Off,                // Machine is off.
        Rebooting,          // Machine is rebooting.
        On,                 // Machine is on.
        Running,            // Machine is running.
        /// <summary>
        /// Pinned to 5 so its numeric value stays fixed.
        /// </summary>
        Exception = 5,      // Polling has failed with exception.
    }; // etMachineStatus

}
