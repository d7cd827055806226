using System;
using System.Net;
using System.Drawing;
using GameInterface;

namespace MachineInterface
{
    /// <summary>
    /// Machine Interface.
    /// </summary>
    public interface iMachine
    {
        /// <summary>
        /// Machine initialisation; may throw exception.
        /// </summary>
        void Initialise(IPAddress ip);

        /// <summary>
        /// Machine initialisation; may throw exception.
        /// </summary>
        void Initialise(IPAddress ip, bool enabled);

        /// <summary>
        /// Start connection to machine with given game and configuration.
        /// </summary>
        void Start(iGame game, cConfiguration config);

        /// <summary>
        /// Start connection to machine with given game, configuration and arguments string
        /// </summary>
        void Start(iGame game, cConfiguration config, string sArgs);


        /// <summary>
        /// Connect to the machine
        /// </summary>
        void Connect();

        /// <summary>
        /// Disconnect from the machine
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Reboot specified machine (warm).
        /// </summary>
        void Reboot();

        /// <summary>
        /// Reboot specified machine.
        /// </summary>
        void Reboot(etRebootType type);

        /// <summary>
        /// Ping machine; returns roundtrip packet time in ms; or Int64.MaxValue.
        /// </summary>
        long Ping();

        /// <summary>
        /// Add run time parameters to the game running on the client
        /// </summary>
        void AddRunTimeParams(ref string sArgs);
        

        /// <summary>
        /// Consumption of a state change event
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="e">A cMachineStatusEventArgs object</param>
        void OnMonitorMachineStateChange(object sender, cMachineStatusEventArgs e);


        /// <summary>
        /// Consumption of an enabled state change event
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="e">A cMachineEnabledEventArgs object</param>
        void OnMachineEnabledChange(object sender, cMachineEnabledEventArgs e);

        /// <summary>
        /// Name (eg. XBox360 and "Endor").
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// The ID eg... xb360 for a xbox360.
        /// </summary>
        string ArchName { get;}

        /// <summary>
        /// Machine's IP Address.
        /// </summary>
        IPAddress IP { get;}

        /// <summary>
        /// Host name
        /// </summary>
        string HostName { get; }

        /// <summary>
        /// Is Machine enabled?
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Is Machine available?
        /// </summary>
        bool Available { get; set; }

        /// <summary>
        /// Connection failures.
        /// </summary>
        int Failures { get; set; }

        /// <summary>
        /// Has the machine Failed?
        /// </summary>
        bool Failed { get; set; }

        /// <summary>
        /// Is the machine locked as a target and needs to be forced elsewhere?
        /// </summary>
        bool ForceDisconnectOnConnect { get; set; }

        /// <summary>
        /// Internally cached bitmap to use.
        /// </summary>
        Bitmap Bitmap { get; }

        /// <summary>
        /// Debug Log
        /// </summary>
        iDebugLog DebugLog { get; }

        /// <summary>
        /// Machine status (on, off, rebooting, etc).
        /// </summary>
        etMachineStatus Status { get; }

        /// <summary>
        /// Machine status has changed
        /// </summary>
        event EventHandler<cMachineStatusEventArgs> MachineStatusChangeEvent;

        /// <summary>
        /// Machine enabled state has changed
        /// </summary>
        event EventHandler<cMachineEnabledEventArgs> MachineEnabledChangeEvent;
    }

}
