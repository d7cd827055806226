/*
 * Checks cPS3 against kits laid out by Kits: how it is found as a plug-in, its status after
 * construction, connecting to a kit that someone else holds, starting a game, rebooting,
 * disconnecting, and when change events are passed on. Each kit test uses its own loopback
 * address, so kits never share a folder, and ends with Disconnect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameInterface;
using MachineInterface;
using PS3;
using RSG.Base.Plugins;
using Xunit;

namespace Tests
{
    public class PS3Tests
    {
        [Fact]
        public void PluginIsFoundInItsAssemblyWithItsIdentityAndIcon()
        {
            // Single rather than First, so the test also fails if the assembly holds more than one
            // IPlugin type.
            Type type = typeof(cPS3).Assembly.GetTypes().Single(t => typeof(IPlugin).IsAssignableFrom(t));
            IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
            Assert.Equal("PS3", plugin.Name);
            Assert.Equal(typeof(cPS3).Assembly.GetName().Version, plugin.Version);
            using (Bitmap bitmap = ((iMachine)plugin).Bitmap)
                Assert.True(bitmap.Width > 0);
        }

        [Fact]
        public void InitialiseConnectsTheDebugLogAndTheKitAnswersPingsByIPAndHostName()
        {
            cPS3 machine = new cPS3(Kits.New("127.0.0.1"));
            // Building a cPS3 with an address is enough to leave it On; no separate Initialise
            // call is made.
            Assert.Equal(etMachineStatus.On, machine.Status);
            Assert.True(machine.Ping() < Int64.MaxValue);
            Assert.True(cMachineUtils.PingHost(machine.HostName) < Int64.MaxValue);
            machine.Disconnect();
        }

        [Fact]
        public void ConnectForcesAnotherHolderOffOnlyWhenAskedElseMarksTheMachineUnavailable()
        {
            cPS3 machine = new cPS3(Kits.New("127.0.0.11"));
            machine.Connect();
            Assert.True(machine.Available);

            // The kit is held again before each Connect, so each case starts from a held kit.
            Kits.Hold("127.0.0.11");
            machine.ForceDisconnectOnConnect = true;
            machine.Connect();
            Assert.True(machine.Available);

            Kits.Hold("127.0.0.11");
            machine.ForceDisconnectOnConnect = false;
            machine.Connect();
            Assert.False(machine.Available);
            machine.Disconnect();
        }

        [Fact]
        public void StartRunsTheGameWithItsArgumentsInOrderAndTellsSubscribers()
        {
            cPS3 machine = new cPS3(Kits.New("127.0.0.21"));
            List<etMachineStatus> events = new List<etMachineStatus>();
            machine.MachineStatusChangeEvent += (s, e) => events.Add(e.Status);
            List<string> tty = new List<string>();
            machine.DebugLog.Enabled = true;
            machine.DebugLog.DebugTextEvent += (s, e) => tty.Add(e.Text);
            string root = Kits.Game("start", "booted");
            // Names an executable that Kits.Game never writes, so starting it must fail.
            cConfiguration missing = new cConfiguration("PS3", "Debug", root, "missing.self", "");
            cConfiguration config = new cConfiguration("PS3", "Debug", root, "game.self", "-config");
            cGameXML game = new cGameXML("game", root, 0, new List<cConfiguration> { missing, config });

            // A failed start leaves the status On and raises no status event.
            machine.Start(game, missing, "-caller");
            Assert.Equal(etMachineStatus.On, machine.Status);
            Assert.Empty(events);

            machine.Start(game, config, "-caller");
            Assert.Equal(etMachineStatus.Running, machine.Status);
            Assert.Equal(etMachineStatus.Running, Assert.Single(events));
            Assert.True(SpinWait.SpinUntil(() => tty.Count == 2, 5000));
            // The first TTY line is the command that was run: the executable under the game root,
            // the caller's arguments, -statsip with the kit's address, then the configuration's
            // arguments; "booted" is the game's own output.
            Assert.Equal(new[] { root + "/game.self -caller -statsip 127.0.0.21 -config", "booted" }, tty);
            machine.Disconnect();
        }

        [Fact]
        public void RebootTurnsTheMachineOnAndTellsSubscribers()
        {
            cPS3 machine = new cPS3(Kits.New("127.0.0.31"));
            List<etMachineStatus> events = new List<etMachineStatus>();
            machine.MachineStatusChangeEvent += (s, e) => events.Add(e.Status);
            machine.Reboot();
            Assert.Equal(etMachineStatus.On, Assert.Single(events));
            machine.Disconnect();
        }

        [Fact]
        public void DisconnectGoesThroughTheTargetManager()
        {
            cPS3 machine = new cPS3(Kits.New("127.0.0.41"));
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            // The capture is synchronized because log lines may be written from another thread,
            // and the real console is put back in finally even if Disconnect throws.
            Console.SetOut(TextWriter.Synchronized(log));
            try { machine.Disconnect(); }
            finally { Console.SetOut(console); }
            Assert.Contains("127.0.0.41 Disconnected from TM.", log.ToString());
        }

        [Fact]
        public void StateAndEnabledChangesArePassedOnOnlyWhenTheValueChanges()
        {
            // Built without an address, so no kit is involved and only the event handlers are
            // exercised.
            cPS3 machine = new cPS3();
            List<object> events = new List<object>();
            machine.MachineStatusChangeEvent += (s, e) => events.Add(e.Status);
            machine.MachineEnabledChangeEvent += (s, e) => events.Add(e.Enabled);
            // The repeated Off is dropped, and since the machine starts enabled, true is dropped
            // too, leaving exactly Off then false.
            machine.OnMonitorMachineStateChange(null, new cMachineStatusEventArgs(machine, etMachineStatus.Off));
            machine.OnMonitorMachineStateChange(null, new cMachineStatusEventArgs(machine, etMachineStatus.Off));
            machine.OnMachineEnabledChange(null, new cMachineEnabledEventArgs(machine, true));
            machine.OnMachineEnabledChange(null, new cMachineEnabledEventArgs(machine, false));
            Assert.Equal(new object[] { etMachineStatus.Off, false }, events);
            Assert.Equal(etMachineStatus.Off, machine.Status);
            Assert.False(machine.Enabled);
        }
    }
}
