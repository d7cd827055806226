/*
 * Checks how the PS3 debug log passes a kit's TTY text to subscribers and ends its reader thread,
 * and that a cPS3 whose SN_PS3_PATH tool folder can't be run reports an Exception status. Each
 * test uses its own loopback address, so each kit has its own folder under Kits.Folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using MachineInterface;
using PS3;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Collections with parallelization disabled run apart from every other test, which matters
    /// because SN_PS3_PATH is a process-wide variable that DebugLogToolTests changes.
    /// </summary>
    [CollectionDefinition("SN_PS3_PATH", DisableParallelization = true)]
    public class ToolPathCollection
    {
    }

    public class DebugLogTests
    {
        [Fact]
        public void KitTextReachesSubscribersOnlyWhileEnabledAndTheThreadEndsAfterDisconnect()
        {
            cPS3 machine = new cPS3(Kits.New("127.0.0.51"));
            List<string> lines = new List<string>();
            machine.DebugLog.DebugTextEvent += (s, e) => lines.Add(e.Text);

            // Text printed while Enabled is still false must be polled away and never reach the
            // handler; the single-item assert below checks this.
            Kits.Print("127.0.0.51", "unheard\n");
            Assert.True(Kits.Polled("127.0.0.51"));
            // A second poll, of nothing, shows that the first one has been read through.
            Kits.Print("127.0.0.51", "");
            Assert.True(Kits.Polled("127.0.0.51"));
            machine.DebugLog.Enabled = true;
            Kits.Print("127.0.0.51", "heard\n");
            Assert.True(SpinWait.SpinUntil(() => lines.Count > 0, 5000));
            Assert.Equal("heard", Assert.Single(lines));

            machine.Disconnect();
            // ThreadKillAndWait runs on its own thread so that a reader which doesn't end shows up
            // as a failed five-second Join rather than a hung test run.
            Thread kill = new Thread(machine.DebugLog.ThreadKillAndWait);
            kill.Start();
            Assert.True(kill.Join(5000));
        }
    }

    [Collection("SN_PS3_PATH")]
    public class DebugLogToolTests
    {
        [Fact]
        public void StatusBecomesExceptionWhenTheTargetManagerCannotBeRun()
        {
            IPAddress ip = Kits.New("127.0.0.52");
            // The variable is pointed at a missing folder before the machine is built, and
            // restored before Disconnect and the assert so that later tests find the tool even
            // when the wait fails.
            Environment.SetEnvironmentVariable("SN_PS3_PATH", Path.Combine(Kits.ToolPath, "missing"));
            cPS3 machine = new cPS3(ip);
            bool failed = SpinWait.SpinUntil(() => machine.Status == etMachineStatus.Exception, 5000);
            Environment.SetEnvironmentVariable("SN_PS3_PATH", Kits.ToolPath);
            machine.Disconnect();
            Assert.True(failed);
        }
    }
}
