using System;

namespace MachineInterface
{
    /// <summary>
    /// Debug Log Interface.
    /// </summary>
    public interface iDebugLog
    {
        /// <summary>
        /// Connect to the debug log of the given machine.
        /// </summary>
        void ConnectTo(iMachine machine);

        /// <summary>
        /// Disconnect from the debug log.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Stop the log's reader thread and wait for it to end.
        /// </summary>
        void ThreadKillAndWait();

        /// <summary>
        /// Is the debug log enabled?
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Debug log text has arrived
        /// </summary>
        event EventHandler<cDebugLogTextEventArgs> DebugTextEvent;

        /// <summary>
        /// Machine status has changed
        /// </summary>
        event EventHandler<cMachineStatusEventArgs> MachineStatusChangeEvent;
    }

}
