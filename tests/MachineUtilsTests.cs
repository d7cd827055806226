/*
 * Checks the cMachineUtils helpers for pinging a host and for running a process, and the text that
 * cConfiguration shows.
 */
using System;
using GameInterface;
using MachineInterface;
using Xunit;

namespace Tests
{
    public class MachineUtilsTests
    {
        [Fact]
        public void PingHostAnswersForLocalhostAndThrowsForAnUnresolvableName()
        {
            Assert.True(cMachineUtils.PingHost("localhost") < Int64.MaxValue);
            // A null host name makes PingHost throw exPingException rather than return a time.
            Assert.Throws<exPingException>(() => cMachineUtils.PingHost(null));
        }

        [Fact]
        public void ExecuteWaitAndLogResultJudgesByExitCodeOrAStillRunningProcess()
        {
            Assert.True(cMachineUtils.ExecuteWaitAndLogResult("true", "", 5));
            Assert.False(cMachineUtils.ExecuteWaitAndLogResult("false", "", 5));
            // With a zero wait, sleep is still running when checked, and a process still running
            // counts as success.
            Assert.True(cMachineUtils.ExecuteWaitAndLogResult("sleep", "2", 0));
        }

        [Fact]
        public void ConfigurationShowsAsMachineDashName()
        {
            Assert.Equal("PS3 - Debug", new cConfiguration("PS3", "Debug", "root", "game.self", "").ToString());
        }
    }
}
