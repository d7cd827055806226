using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// Points SN_PS3_PATH at the Target Manager stand-in and lays out kits and games for it.
    /// </summary>
    public static class Kits
    {
        public static readonly string ToolPath;

        static Kits()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "ps3")))
                dir = Path.GetDirectoryName(dir);
            ToolPath = Path.Combine(dir, "stubs", "ps3");
            Environment.SetEnvironmentVariable("SN_PS3_PATH", ToolPath);
        }

        public static string Folder(string ip)
        {
            return Path.Combine(Path.GetTempPath(), "ps3kits", ip);
        }

        /// <summary>
        /// A kit with no state left from an earlier run.
        /// </summary>
        public static IPAddress New(string ip)
        {
            if (Directory.Exists(Folder(ip)))
                Directory.Delete(Folder(ip), true);
            Directory.CreateDirectory(Folder(ip));
            return IPAddress.Parse(ip);
        }

        /// <summary>
        /// Another user takes hold of the kit.
        /// </summary>
        public static void Hold(string ip)
        {
            File.WriteAllText(Path.Combine(Folder(ip), "held"), "");
        }

        /// <summary>
        /// The kit prints to its TTY, in one step so that no poll reads half of it.
        /// </summary>
        public static void Print(string ip, string text)
        {
            string tty = Path.Combine(Folder(ip), "tty");
            File.WriteAllText(tty + ".new", text);
            File.Move(tty + ".new", tty);
        }

        /// <summary>
        /// Waits until a poll has taken the kit's TTY.
        /// </summary>
        public static bool Polled(string ip)
        {
            return SpinWait.SpinUntil(() => !File.Exists(Path.Combine(Folder(ip), "tty")), 5000);
        }

        /// <summary>
        /// A game folder whose executable prints the given lines when run.
        /// </summary>
        public static string Game(string name, params string[] output)
        {
            string root = Path.Combine(Path.GetTempPath(), "ps3games", name);
            Directory.CreateDirectory(root);
            File.WriteAllLines(Path.Combine(root, "game.self"), output);
            return root;
        }
    }
}
