/*
 * Static helpers that run an external command with a bounded wait and log the outcome, and that
 * measure ping round-trip time to an IP address or a host name. PingHost resolves the name through
 * DNS and passes the first address to PingIP. PingIP returns Int64.MaxValue when no successful
 * reply arrives.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using RSG.Base.Logging;
using System.Diagnostics;

namespace MachineInterface
{
    /// <summary>
    /// Machine utils... just helpers
    /// </summary>
    public class cMachineUtils
    {

        /// <summary>
        /// Execute an application and wait for x seconds
        /// </summary>
        public static bool ExecuteWaitAndLogResult(string cmd, string args, int waitSeconds)
        {
            Log.Log__Warning(string.Format("*** ExecuteWaitAndLogResult: {0} {1}", cmd, args));
            using (Process p = new Process())
            {
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.StartInfo.FileName = cmd;
                p.StartInfo.Arguments = args;

                p.Start();
                // Waits waitSeconds * 1000 milliseconds, so 5 gives 5000 ms; this method does not
                // kill a process that outlasts the wait.
                p.WaitForExit(waitSeconds * 1000);
                // A process still running after the wait counts as success and skips the exit-code
                // check, so true is returned without knowing the outcome.
                bool result = !p.HasExited;
                if (!result)
                {
                    // Once the process has exited, only exit code zero counts as success.
                    result = 0 == p.ExitCode;
                    if (!result)
                    {
                        Log.Log__Debug(string.Format("Execution of {0} ({1}) failed with exit code: {2}.", cmd, args, p.ExitCode));
                    }
                    else
                    {
                        Log.Log__Debug(string.Format("Execution of {0} ({1}) succeeded with exit code: {2}.", cmd, args, p.ExitCode));
                    }
                    return 0 == p.ExitCode;
                }
                return true;
            }
        }

        /// <summary>
        /// Local ping of an IP
        /// </summary>
        public static long PingIP(IPAddress ip)
        {
            using (Ping p = new Ping())
            {
                // Waits up to 1000 ms for a reply.
                PingReply reply = p.Send(ip, 1000);
                if (reply.Status == IPStatus.Success)
                    return reply.RoundtripTime;
            }
            // Any non-success status, such as a timeout, yields Int64.MaxValue, the same value
            // iMachine.Ping documents for an unreachable machine.
            return Int64.MaxValue;
        }

        /// <summary>
        /// Local ping of a host
        /// </summary>
        public static long PingHost(string host)
        {
            try
            {
                IPHostEntry ipHE = System.Net.Dns.GetHostEntry(host);
                return PingIP(ipHE.AddressList[0]);
            }
            catch (Exception)
            {
                // Every exception in the try block is reported as a DNS failure, including an
                // empty address list or an error thrown by PingIP itself.
                throw new exPingException(string.Format("DNS could not resolve host: {0}.", host));
            }
        }

    }

}
