/*
 * Drives PS3 dev kits through the SDK command-line tools: launching a game, rebooting,
 * disconnecting, and streaming each kit's TTY output to subscribers. cPS3 holds one kit's IP and
 * flags; Initialise with a non-null IP builds a cPS3DebugLog, subscribes to its status event, then
 * calls ConnectTo. ConnectTo starts a low-priority reader thread that repeatedly runs the TM tool
 * in tty mode and raises one DebugTextEvent per output line. A kit's Status is set silently from
 * the debug log's events, set and raised after a successful reboot or launch, and raised by
 * OnMonitorMachineStateChange only when it changes. All Start calls share one static lock, so
 * launches on every kit run one after another.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Runtime.InteropServices;
using RSG.Base.Plugins;
using RSG.Base.Logging;
using GameInterface;
using MachineInterface;

namespace PS3
{
    #region Debug Log Class

    /// <summary>
    /// Class to capture debug logs from PS3's
    /// </summary>
    public class cPS3DebugLog : iDebugLog
    {
        #region Class members

        /// <summary>
        /// Kit whose IP the reader polls and which is passed in every event it raises; only the
        /// constructor taking a cPS3 sets it.
        /// </summary>
        private iMachine m_Machine;
        private bool m_bConnected;
        /// <summary>
        /// Gate for DebugTextEvent. Neither constructor sets it true, so lines read from the kit
        /// are dropped until Enabled is set by the owner.
        /// </summary>
        private bool m_bEnabled;
        /// <summary>
        /// Static, so ConnectTo calls on logs for different kits run one at a time.
        /// </summary>
        private static object DebugStartupLock = new object();
        private Thread m_readThread;
        /// <summary>
        /// Stop flag, read by the reader only before each run of the TM tool, so stopping takes
        /// effect once the current run ends.
        /// </summary>
        private bool m_bForceDisconnect;
        private event EventHandler<cDebugLogTextEventArgs> m_DebugTextEvent;
        /// <summary>
        /// Raised on the reader thread, once per TTY line, so handlers do not run on the thread
        /// that called ConnectTo.
        /// </summary>
        public event EventHandler<cDebugLogTextEventArgs> DebugTextEvent
        {
            add
            {
                // Lock-free subscribe: build the combined delegate from a snapshot and store it
                // only if the field still holds that snapshot; otherwise retry with the newer
                // value, so two threads subscribing at once cannot drop each other's handler.
                EventHandler<cDebugLogTextEventArgs> eventHandler =
                    this.m_DebugTextEvent;
                EventHandler<cDebugLogTextEventArgs> original;
                do
                {
                    original = eventHandler;
                    EventHandler<cDebugLogTextEventArgs> updated = (EventHandler<cDebugLogTextEventArgs>)
                        Delegate.Combine(original, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<cDebugLogTextEventArgs>>(
                        ref this.m_DebugTextEvent, updated, original
                    );
                }
                while (eventHandler != original);
            }
            remove
            {
                // Same compare-and-swap retry as add, with Delegate.Remove; removing a handler
                // that is not subscribed leaves the list as it was.
                EventHandler<cDebugLogTextEventArgs> eventHandler =
                    this.m_DebugTextEvent;
                EventHandler<cDebugLogTextEventArgs> original;
                do
                {
                    original = eventHandler;
                    EventHandler<cDebugLogTextEventArgs> updated = (EventHandler<cDebugLogTextEventArgs>)
                        Delegate.Remove(original, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<cDebugLogTextEventArgs>>(
                        ref this.m_DebugTextEvent, updated, original
                    );
                }
                while (eventHandler != original);
            }
        }

        /// <summary>
        /// Raised with On from ConnectTo on its caller's thread, and with Exception from the reader
        /// thread when a poll fails.
        /// </summary>
        private event EventHandler<cMachineStatusEventArgs> m_MachineStatusChangeEvent;
        /// <summary>
        /// Add and remove use the same compare-and-swap retry as DebugTextEvent.
        /// </summary>
        public event EventHandler<cMachineStatusEventArgs> MachineStatusChangeEvent
        {
            add
            {
                EventHandler<cMachineStatusEventArgs> eventHandler =
                    this.m_MachineStatusChangeEvent;
                EventHandler<cMachineStatusEventArgs> original;
                do
                {
                    original = eventHandler;
                    EventHandler<cMachineStatusEventArgs> updated = (EventHandler<cMachineStatusEventArgs>)
                        Delegate.Combine(original, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<cMachineStatusEventArgs>>(
                        ref this.m_MachineStatusChangeEvent, updated, original
                    );
                }
                while (eventHandler != original);
            }
            remove
            {
                EventHandler<cMachineStatusEventArgs> eventHandler =
                    this.m_MachineStatusChangeEvent;
                EventHandler<cMachineStatusEventArgs> original;
                do
                {
                    original = eventHandler;
                    EventHandler<cMachineStatusEventArgs> updated = (EventHandler<cMachineStatusEventArgs>)
                        Delegate.Remove(original, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<cMachineStatusEventArgs>>(
                        ref this.m_MachineStatusChangeEvent, updated, original
                    );
                }
                while (eventHandler != original);
            }
        }
        #endregion // Class members

        #region Properties
        /// <summary>
        /// The machine associated with this debug log
        /// </summary>
        public iMachine Machine
        {
            get { return m_Machine; }
        }

        /// <summary>
        /// Returns true if we're connected to the machine
        /// </summary>
        public bool Connected
        {
            get { return m_bConnected; }
        }

        /// <summary>
        /// Set enabled / disabled debug log feature
        /// </summary>
        public bool Enabled
        {
            get { return m_bEnabled; }
            set { m_bEnabled = value; }
        }
        #endregion // Properties

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public cPS3DebugLog()
        {
            // Leaves the log with no kit; only the cPS3 constructor gives the reader an IP to
            // poll.
            this.m_Machine = null;
            this.m_bConnected = false;
            this.m_bEnabled = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public cPS3DebugLog(cPS3 machine)
        {
            // m_bEnabled is not set here and keeps its default of false.
            this.m_Machine = machine;
            this.m_bConnected = false;
            this.m_bForceDisconnect = false;
        }
        #endregion // Constructors

        #region Controller Methods
        /// <summary>
        /// Connect to debug log for specific machine
        /// </summary>
        public void ConnectTo(iMachine machine)
        {
            // The whole start-up, event raise included, runs under the static lock, so a slow On
            // handler delays ConnectTo on every other kit.
            lock (DebugStartupLock)
            {
                // Subscribers are told On before the flag is set and before the reader
                // thread exists, so a handler must not rely on Connected being true yet.
                RaiseMachineStatusEvent(etMachineStatus.On);
                this.m_bConnected = true;

                // Lowest priority keeps the polling loop from competing with other threads. The
                // thread is assigned to m_readThread, which ThreadKillAndWait later uses.
                m_readThread = new Thread(new ThreadStart(DebugThreadProc));
                m_readThread.Priority = ThreadPriority.Lowest;
                m_readThread.Start();
                m_readThread.Name = "PS3 Debug Log Thread";
            }
        }

        /// <summary>
        /// Disconnect debug log
        /// </summary>
        public void Disconnect()
        {
            System.Console.WriteLine("aborting debuglog");
            // Disconnect only sets flags; the reader thread ends at its next poll and is not
            // joined here.
            m_bForceDisconnect = true;
            m_bConnected = false;
            System.GC.Collect();
        }

        /// <summary>
        /// Disconnect debug log and kill thread
        /// </summary>
        public void ThreadKillAndWait()
        {
            System.Console.WriteLine("m_readThread.Abort()");
            // Must follow ConnectTo, since m_readThread is only created there. Abort raises
            // ThreadAbortException inside the reader, which the filter in DebugThreadProc lets
            // pass without raising Exception; Join then blocks until the thread has ended.
            m_readThread.Abort();
            System.Console.WriteLine("m_readThread.Join()");
            m_readThread.Join();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Polls the Target Manager for the kit's TTY until Disconnect, raising each line while
        /// enabled; a failed poll raises Exception and ends the thread.
        /// </summary>
        private void DebugThreadProc()
        {
            try
            {
                // Each pass runs the TM tool once and reads it to the end; the tool is started
                // again after every exit until the stop flag is set.
                while (!m_bForceDisconnect)
                {
                    using (Process p = new Process())
                    {
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.RedirectStandardOutput = true;
                        // The environment variable in the tool path is expanded on each pass, so a
                        // changed SN_PS3_PATH takes effect on the next poll.
                        p.StartInfo.FileName = Environment.ExpandEnvironmentVariables(cPS3.SDK_PS3_TM_EXE);
                        // Gives "-t", then the kit's IP text, then "-tty".
                        p.StartInfo.Arguments = String.Format("-t {0} -tty", Machine.IP.ToString());
                        p.Start();
                        String line;
                        // ReadLine returns null only when the tool closes its output, which ends
                        // this pass.
                        while (null != (line = p.StandardOutput.ReadLine()))
                        {
                            // Lines read while disabled or with no subscribers are read and thrown
                            // away, which keeps the tool's output pipe draining.
                            if (Enabled && null != this.m_DebugTextEvent)
                                this.m_DebugTextEvent(this, new cDebugLogTextEventArgs(Machine, line));
                        }
                        // Called after output is fully read; waiting first could block if the tool
                        // filled its pipe.
                        p.WaitForExit();
                    }
                    // With 250 ms here, a tool that exits at once is restarted at most about four
                    // times a second.
                    Thread.Sleep(cPS3.INTERVAL_POLL);
                }
            }
            catch (Exception e) when (!(e is ThreadAbortException))
            {
                RaiseMachineStatusEvent(etMachineStatus.Exception);
            }
        }

        /// <summary>
        /// Raise Machine Status Change Event
        /// </summary>
        /// <param name="status"></param>
        private void RaiseMachineStatusEvent(etMachineStatus status)
        {
            // Handlers get this log's Machine as the event's machine, not the log itself.
            if (null != this.m_MachineStatusChangeEvent)
                this.m_MachineStatusChangeEvent(this, new cMachineStatusEventArgs(Machine, status));
        }
        #endregion // Private Methods
    } // cPS3DebugLog

    #endregion // Debug Log Class

    /// <summary>
    /// Class to encapsulate Machine behaviour specific to PS3's
    /// </summary>
    public class cPS3 : iMachine, IPlugin
    {
        #region Class Constants
        public static readonly string NAME = "PS3";
        public static readonly string DESC = "Sony PS3 Machine Plugin";
        public static readonly string ARCH_NAME = "PS3";

        /// <summary>
        /// Only unexpanded paths are stored here; each use passes them through
        /// ExpandEnvironmentVariables, which leaves "%SN_PS3_PATH%" in place if the variable is not
        /// set.
        /// </summary>
        public static readonly string SDK_PATH = "X:\\usr";
        public static readonly string SDK_SN_SYSTEMS = "%SN_PS3_PATH%";
        public static readonly string SDK_SN_SYSTEMS_PS3_BIN = Path.Combine("%SN_PS3_PATH%", "bin");
        /// <summary>
        /// ps3run handles launch, reboot and the -d / -k commands in Connect; ps3tm handles TTY
        /// polling and Disconnect.
        /// </summary>
        public static readonly string SDK_PS3_RUN_EXE = Path.Combine(SDK_SN_SYSTEMS_PS3_BIN, "ps3run.exe");
        public static readonly string SDK_PS3_TM_EXE = Path.Combine(SDK_SN_SYSTEMS_PS3_BIN, "ps3tm.exe");

        /// <summary>
        /// Passed as the third argument of ExecuteWaitAndLogResult for connect, disconnect and
        /// reboot; DELAY_START is passed for game launch.
        /// </summary>
        public static readonly int DELAY_REBOOT = 20;
        public static readonly int DELAY_START = 10;
        /// <summary>
        /// Milliseconds Start sleeps after a launch while still holding StartupLock.
        /// </summary>
        public static readonly int INTERVAL_START = 100;
        /// <summary>
        /// INTERVAL_POLL is the sleep in milliseconds between two polls of a kit's debug output.
        /// </summary>
        public static readonly int INTERVAL_POLL = 250;
        public static readonly int DELAY_COPY = 30;

        /// <summary>
        /// Placed after "-z" in the launch command built by StartGame.
        /// </summary>
        public static readonly int PS3_EXE_TIMEOUT = 100;
        #endregion
        #region Class Member Data

        private int m_Failures = 0;
        private bool m_Failed = false;
        /// <summary>
        /// Read only by Connect: when set, a failed "-d" is followed by a "-k" attempt before the
        /// kit is marked unavailable.
        /// </summary>
        private bool m_bForceDisconnectOnConnect = false;

        private IPAddress m_IP;
        private bool m_bEnabled;
        /// <summary>
        /// Cleared by Connect when its commands fail; only Initialise and the Available setter set
        /// it true.
        /// </summary>
        private bool m_bAvailable;
        private iDebugLog m_DebugLog;
        private etMachineStatus m_eStatus;
        /// <summary>
        /// Static, so Start on any cPS3 waits for a launch in progress on any other.
        /// </summary>
        private static object StartupLock = new object();

        /// <summary>
        /// Add and remove below use the same compare-and-swap retry as the debug log's events.
        /// </summary>
        private event EventHandler<cMachineStatusEventArgs> m_MachineStatusChangeEvent;
        /// <summary>
        /// Status change event
        /// </summary>
        public event EventHandler<cMachineStatusEventArgs> MachineStatusChangeEvent
        {
            add
            {
                EventHandler<cMachineStatusEventArgs> eventHandler =
                    this.m_MachineStatusChangeEvent;
                EventHandler<cMachineStatusEventArgs> original;
                do
                {
                    original = eventHandler;
                    EventHandler<cMachineStatusEventArgs> updated = (EventHandler<cMachineStatusEventArgs>)
                        Delegate.Combine(original, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<cMachineStatusEventArgs>>(
                        ref this.m_MachineStatusChangeEvent, updated, original
                    );
                }
                while (eventHandler != original);
            }
            remove
            {
                EventHandler<cMachineStatusEventArgs> eventHandler =
                    this.m_MachineStatusChangeEvent;
                EventHandler<cMachineStatusEventArgs> original;
                do
                {
                    original = eventHandler;
                    EventHandler<cMachineStatusEventArgs> updated = (EventHandler<cMachineStatusEventArgs>)
                        Delegate.Remove(original, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<cMachineStatusEventArgs>>(
                        ref this.m_MachineStatusChangeEvent, updated, original
                    );
                }
                while (eventHandler != original);
            }
        }

        /// <summary>
        /// Raised only by OnMachineEnabledChange, and only when the value actually changes.
        /// </summary>
        private event EventHandler<cMachineEnabledEventArgs> m_MachineEnabledChangeEvent;
        /// <summary>
        /// Enabled / Disabled change event
        /// </summary>
        public event EventHandler<cMachineEnabledEventArgs> MachineEnabledChangeEvent
        {
            add
            {
                EventHandler<cMachineEnabledEventArgs> eventHandler =
                    this.m_MachineEnabledChangeEvent;
                EventHandler<cMachineEnabledEventArgs> original;
                do
                {
                    original = eventHandler;
                    EventHandler<cMachineEnabledEventArgs> updated = (EventHandler<cMachineEnabledEventArgs>)
                        Delegate.Combine(original, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<cMachineEnabledEventArgs>>(
                        ref this.m_MachineEnabledChangeEvent, updated, original
                    );
                }
                while (eventHandler != original);
            }
            remove
            {
                EventHandler<cMachineEnabledEventArgs> eventHandler =
                    this.m_MachineEnabledChangeEvent;
                EventHandler<cMachineEnabledEventArgs> original;
                do
                {
                    original = eventHandler;
                    EventHandler<cMachineEnabledEventArgs> updated = (EventHandler<cMachineEnabledEventArgs>)
                        Delegate.Remove(original, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<cMachineEnabledEventArgs>>(
                        ref this.m_MachineEnabledChangeEvent, updated, original
                    );
                }
                while (eventHandler != original);
            }
        }

        #endregion

        #region IPlugin Interface Properties
        public string Name 
        { 
            get { return (NAME); } 
        }
        public Version Version 
        { 
            get 
            { 
                // Reports the version of the assembly holding this plugin.
                Assembly asm = Assembly.GetExecutingAssembly();
                return asm.GetName().Version; 
            } 
        }
        public string Description 
        {
            get { return DESC; }
        }
        #endregion // IPlugin Interface Properties

        #region IMachine Interface Properties
        public string ArchName
        {
            get { return ARCH_NAME; }
        }
        public IPAddress IP
        {
            get { return m_IP; }
            set { m_IP = value; }
        }
        public string HostName
        {
            get
            {
                if (null != IP)
                {
                    // Reverse DNS lookup on every read, so this getter can block on the network;
                    // with no IP it returns an empty string instead.
                    IPHostEntry ipEntry = Dns.GetHostEntry(IP);
                    return ipEntry.HostName;
                }
                return (string.Empty);
            }
        }
        public bool Enabled
        {
            get { return m_bEnabled; }
            set
            {
                m_bEnabled = value;
            }
        }
        public bool Available
        {
            get { return m_bAvailable; }
            set
            {
                m_bAvailable = value;
            }
        }
        public int Failures
        {
            get { return m_Failures; }
            set { m_Failures = value; }
        }
        public bool Failed
        {
            get { return m_Failed; }
            set { m_Failed = value; }
        }
        public bool ForceDisconnectOnConnect
        {
            get { return m_bForceDisconnectOnConnect; }
            set { m_bForceDisconnectOnConnect = value; }
        }

        public Bitmap Bitmap
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The resource is loaded and a new Bitmap decoded on each read; the "as" cast
                // gives null if the image decodes to another type.
                Stream icoStream = assembly.GetManifestResourceStream("PS3.Data.PS3.bmp");
                Bitmap bitmap = System.Drawing.Image.FromStream(icoStream) as Bitmap;
                return (bitmap);
            }
        }
        public iDebugLog DebugLog
        {
            get { return m_DebugLog; }
            private set { m_DebugLog = value; }
        }
        public etMachineStatus Status
        {
            get { return m_eStatus; }
            private set { m_eStatus = value; }
        }
        #endregion // IMachine Interface Properties

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public cPS3()
        {
            // Leaves DebugLog null, so no reader runs; Initialise must be called with an IP before
            // Disconnect can be used.
            this.IP = null;
            this.Enabled = true;
            this.Available = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ip"></param>
        public cPS3(IPAddress ip)
        {
            Initialise(ip);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="enabled"></param>
        public cPS3(IPAddress ip, bool enabled)
        {
            Initialise(ip, enabled);
        }
        #endregion // Constructors

        #region Initialisation
        /// <summary>
        /// Initialsation
        /// </summary>
        /// <param name="ip"></param>
        public void Initialise(IPAddress ip)
        {
            // Enabled and Available are reset to true on each call. The debug log and reader are
            // only created when ip is non-null.
            this.m_IP = ip;
            this.Enabled = true;
            this.Available = true;
            if (m_IP != null)
            {
                this.DebugLog = new cPS3DebugLog(this);
                // Status reported by the debug log is routed into this machine's Status. This must
                // be hooked before ConnectTo, because ConnectTo raises On straight away.
                this.DebugLog.MachineStatusChangeEvent += new EventHandler<cMachineStatusEventArgs>(this.MachineStatusEvent);
                this.DebugLog.ConnectTo(this);
            }
        }

        /// <summary>
        /// Initialsation
        /// </summary>
        public void Initialise(IPAddress ip, bool enabled)
        {
            // Enabled is applied after Initialise(ip), which sets it true, so the caller's value
            // wins.
            Initialise(ip);
            Enabled = enabled;
        }
        #endregion // Initialisation

        #region IMachine Public Methods
        /// <summary>
        /// Start Game On Machine
        /// </summary>
        public void Start(iGame game, cConfiguration config)
        {
            // These overloads default sArgs to "" and delay to INTERVAL_START.
            Start(game, config, "", INTERVAL_START);
        }

        /// <summary>
        /// Start Game On Machine
        /// </summary>
        public void Start(iGame game, cConfiguration config, string sArgs)
        {
            Start(game, config, sArgs, INTERVAL_START);
        }

        /// <summary>
        /// Start Game On Machine
        /// </summary>
        public void Start(iGame game, cConfiguration config, int delay)
        {
            Start(game, config, "", delay);
        }

        /// <summary>
        /// Start Game On Machine
        /// </summary>
        public void Start(iGame game, cConfiguration config, string sArgs, int delay)
        {
            lock (StartupLock)
            {
                // IP must be non-null here; IP.ToString() is called before anything runs.
                Log.Log__Warning(String.Format("{0} starting game {1}.", IP.ToString(), game.Name));
                // Appends the stats IP to the caller's arguments before they go into the launch
                // command.
                AddRunTimeParams(ref sArgs);
                StartGame(game, config, sArgs);          
                // The sleep is inside the lock, so with the default 100 ms, the next Start on any
                // kit begins at least 100 ms after this launch command returns.
                Thread.Sleep(delay);
            }
        }

        /// <summary>
        /// Connect to Target Manager
        /// </summary>
        public void Connect()
        {
            Log.Log__Warning(String.Format("{0} Soft Disconnecting on TM. : Status:{1} Enabled:{2} Failed:{3} Available:{4}",
              				IP.ToString(), Status.ToString(), Enabled.ToString(), Failed.ToString(), Available.ToString()));

            // Issues "-d" for this kit through ps3run; success only logs, while failure leads to
            // the force path or marks the kit unavailable.
            String run = Environment.ExpandEnvironmentVariables(SDK_PS3_RUN_EXE);
            String args_conn = String.Format("-t {0} -d ", IP.ToString());
            if (true == cMachineUtils.ExecuteWaitAndLogResult(run, args_conn, DELAY_REBOOT))
            {
                Log.Log__Debug(String.Format("{0} Disconnected on TM.", IP.ToString()));
            }
            else
            {
                Log.Log__Warning(String.Format("{0} Disconnected on TM failed.", IP.ToString()));

                // Without the force flag, one failed "-d" is enough to set Available false.
                if (ForceDisconnectOnConnect == true)
                {
                    Log.Log__Warning(String.Format("{0} Force Disconnecting on TM. : Status:{1} Enabled:{2} Failed:{3} Available:{4}",
	                     IP.ToString(), Status.ToString(), Enabled.ToString(), Failed.ToString(), Available.ToString()));

                    // Attempt to force a disconnect...
                    String run_kill = Environment.ExpandEnvironmentVariables(SDK_PS3_RUN_EXE);
                    // Same tool with "-k" in place of "-d".
                    String args_kill = String.Format("-t {0} -k ", IP.ToString());
                    if (true == cMachineUtils.ExecuteWaitAndLogResult(run_kill, args_kill, DELAY_REBOOT))
                    {
                        Log.Log__Debug(String.Format("{0} Force Disconnecting on TM.", IP.ToString()));
                    }
                    else
                    {
                        // Both "-d" and "-k" failed.
                        Available = false;
                        Log.Log__Warning(String.Format("{0} Force Disconnecting on TM failed. - The machine has been disabled.", IP.ToString()));
                    }
                }
                else
                {
                    Available = false;
                }
            }
        }

        /// <summary>
        /// Disconnect from Target Manager
        /// </summary>
        public void Disconnect()
        {
            // Requires m_DebugLog, which only Initialise with a non-null IP creates. This only
            // sets the reader's stop flag; it does not wait for the reader to end.
            m_DebugLog.Disconnect();
            // Fixed 2000 ms pause before running the TM tool's disconnect; the reader is not
            // joined.
            Thread.Sleep(2000);

            Log.Log__Debug(String.Format("{0} Disconnecting from TM. Status:{1} Enabled:{2} Failed:{3} Available:{4}",
                                IP.ToString(), Status.ToString(), Enabled.ToString(), Failed.ToString(), Available.ToString()));

            String run = Environment.ExpandEnvironmentVariables(SDK_PS3_TM_EXE);
            String args = String.Format("-t {0} -d ", IP.ToString());
            // Failure is only logged; Status and Available are left unchanged.
            if (true == cMachineUtils.ExecuteWaitAndLogResult(run, args, DELAY_REBOOT))
            {
                Log.Log__Debug(String.Format("{0} Disconnected from TM.", IP.ToString()));
                return;
            }
            Log.Log__Warning(String.Format("{0} Disconnect to TM failed.", IP.ToString()));
        }

        /// <summary>
        /// Reboot Machine
        /// </summary>
        public void Reboot()
        {
            Reboot(etRebootType.Warm);
        }

        /// <summary>
        /// Reboot Machine Cold
        /// </summary>
        public void RebootCold()
        {
            Reboot(etRebootType.Cold);
        }

        /// <summary>
        /// Reboot Machine
        /// </summary>
        public void Reboot(etRebootType type)
        {
            // The reboot type is only logged. The same "-r" command is sent for Warm and Cold.
            Log.Log__Warning(String.Format("{0} {1} rebooting.", IP.ToString(), type.ToString()));
            String run = Environment.ExpandEnvironmentVariables(SDK_PS3_RUN_EXE);
            String args = String.Format("-t {0} -r ", IP.ToString());
            if (true == cMachineUtils.ExecuteWaitAndLogResult(run, args, DELAY_REBOOT))
            {
                // Status becomes On only when ps3run reports success; on failure, Status
                // keeps its previous value.
                Status = etMachineStatus.On;
                // Raised with a new event args carrying this machine and the new Status.
                if (null != m_MachineStatusChangeEvent)
                    m_MachineStatusChangeEvent(this, new cMachineStatusEventArgs(this, Status));
            }
        }

        /// <summary>
        /// Ping Machine
        /// </summary>
        /// <returns>Round trip time to ping</returns>
        public Int64 Ping()
        {
            return cMachineUtils.PingIP(IP);
        }

        ///<summary>
        /// Add Optional runtime arguments to pass to Game before Running
        ///</summary>
        ///<param name="sArgs">Current Arguments</param>
        public void AddRunTimeParams(ref string sArgs)
        {
            // Appends a space, "-statsip", a space and the IP text: "" becomes " -statsip "
            // followed by the IP. A null IP concatenates as empty, leaving a trailing space.
            sArgs = sArgs + " -statsip " + m_IP;
        }

        /// <summary>
        /// ToString overload
        /// </summary>
        /// <returns>String based machine identifier</returns>
        public override string ToString()
        {
            // Gives the IP text, a colon and "PS3"; a null IP gives ":PS3".
            return String.Format("{0}:{1}", IP, NAME);
        }
        #endregion // IMachine Public Methods

        #region Machine Event Handlers
        public void OnMonitorMachineStateChange(object sender, cMachineStatusEventArgs e)
        {
            // Duplicate statuses are ignored, so subscribers only see real changes; the incoming
            // args are forwarded as they are, with this machine as sender.
            if (Status != e.Status)
            {
                Status = e.Status;

                if (this.m_MachineStatusChangeEvent != null)
                    m_MachineStatusChangeEvent(this, e);
            }
        }

        public void OnMachineEnabledChange(object sender, cMachineEnabledEventArgs e)
        {
            // Same change check as OnMonitorMachineStateChange, applied to Enabled.
            if (Enabled != e.Enabled)
            {
                Enabled = e.Enabled;

                if (this.m_MachineEnabledChangeEvent != null)
                    m_MachineEnabledChangeEvent(this, e);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Startup game
        /// </summary>
        private void StartGame(iGame game, cConfiguration config, String sArgs)
        {
            String run = Environment.ExpandEnvironmentVariables(SDK_PS3_RUN_EXE);
            // Placeholders are reused: RootDirectory fills {0} and {2}, and {0} is also joined
            // with the executable name. With root "R", executable "g.self", sArgs " -statsip X"
            // and config arguments "A", this gives "-f R -z 100 -t <ip> -h R -p -r R\g.self
            // -statsip X A".
            String args_ps3run = String.Format("-f {0} -z {6} -t {1} -h {2} -p -r {0}\\{3} {4} {5}",
                                                game.RootDirectory, IP.ToString(),
                                                game.RootDirectory, config.Executable, sArgs, config.Arguments, PS3_EXE_TIMEOUT);

            if (true == cMachineUtils.ExecuteWaitAndLogResult(run, args_ps3run, DELAY_START))
            {
                // Status becomes Running only when the launch command reports success; a failed
                // launch leaves Status as it was.
                Status = etMachineStatus.Running;
                if (null != m_MachineStatusChangeEvent)
                    m_MachineStatusChangeEvent(this, new cMachineStatusEventArgs(this, Status));
            }
        }

        /// <summary>
        /// Status change event handler
        /// </summary>
        private void MachineStatusEvent(object sender, cMachineStatusEventArgs e)
        {
            // Stores the debug log's status without a change check and without raising this
            // machine's event, so On and Exception from the log never reach cPS3 subscribers.
            Status = e.Status;
        }
        #endregion // Private Methods
    } // cPS3
} // PS3
