// Plays the host program's part, no more: loads the plug-in from PS3.dll and runs each of its jobs
// once against the kit at the IP given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using GameInterface;
using MachineInterface;
using RSG.Base.Plugins;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: Example.exe IP GAME_ROOT EXECUTABLE [ARGUMENTS]");
                return 2;
            }
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The plug-in type is the first type in PS3.dll, loaded from this program's own
            // folder, that implements both IPlugin and iMachine; First throws if there is none.
            Type type = Assembly.LoadFrom(Path.Combine(folder, "PS3.dll")).GetTypes()
                .First(t => typeof(IPlugin).IsAssignableFrom(t) && typeof(iMachine).IsAssignableFrom(t));
            iMachine machine = (iMachine)Activator.CreateInstance(type);
            IPlugin plugin = (IPlugin)machine;
            Console.WriteLine("Plug-in: {0} {1} ({2}), arch {3}", plugin.Name, plugin.Version, plugin.Description, machine.ArchName);

            // Handlers are attached before Initialise so that any change it raises is printed.
            machine.MachineStatusChangeEvent += (s, e) => Console.WriteLine("Status event: {0} {1}", e.Machine, e.Status);
            machine.MachineEnabledChangeEvent += (s, e) => Console.WriteLine("Enabled event: {0} {1}", e.Machine, e.Enabled);
            machine.Initialise(IPAddress.Parse(args[0]));
            machine.DebugLog.Enabled = true;
            // Text reaches DebugTextEvent only while Enabled is true, as the debug log test
            // checks.
            machine.DebugLog.DebugTextEvent += (s, e) => Console.WriteLine("TTY: {0}", e.Text);

            Console.WriteLine("Machine: {0}, host {1}, ping {2} ms", machine, machine.HostName, machine.Ping());
            // The icon bitmap is disposed as soon as its size has been printed.
            using (var bitmap = machine.Bitmap)
                Console.WriteLine("Icon: {0}x{1}", bitmap.Width, bitmap.Height);

            machine.Connect();
            Console.WriteLine("Available: {0}", machine.Available);
            var config = new cConfiguration(machine.ArchName, "Debug", args[1], args[2], "");
            // The game is named after the last folder of GAME_ROOT and holds only the one
            // configuration; every argument after the third is joined with spaces and passed to
            // the game.
            var game = new cGameXML(Path.GetFileName(args[1]), args[1], 0, new List<cConfiguration> { config });
            machine.Start(game, config, string.Join(" ", args.Skip(3)));
            Console.WriteLine("Status after start: {0}", machine.Status);
            // Two seconds give the game time to print to the TTY before the reboot.
            Thread.Sleep(2000);
            machine.Reboot();
            Console.WriteLine("Status after reboot: {0}", machine.Status);
            // Calling the handler directly with false disables the machine, and its event is
            // raised only if the value changes.
            machine.OnMachineEnabledChange(null, new cMachineEnabledEventArgs(machine, false));
            machine.Disconnect();
            // The reader thread is waited for only after Disconnect, which the debug log test
            // shows lets it end.
            machine.DebugLog.ThreadKillAndWait();
            return 0;
        }
    }
}
