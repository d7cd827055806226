// Stand-in for the maker's shared library RSG.Base, which no registry serves: only the logging
// members that this project calls.
using System;

namespace RSG.Base.Logging
{
    /// <summary>
    /// Writes each message with its level to the console.
    /// </summary>
    public static class Log
    {
        public static void Log__Warning(string message, params object[] args)
        {
            Write("Warning", message, args);
        }

        public static void Log__Debug(string message, params object[] args)
        {
            Write("Debug", message, args);
        }

        /// <summary>
        /// The message is formatted only when arguments are given, so braces in a plain message
        /// are printed as they are.
        /// </summary>
        private static void Write(string level, string message, object[] args)
        {
            if (null != args && args.Length > 0)
                message = string.Format(message, args);
            Console.WriteLine("[{0}] {1}", level, message);
        }
    }
}
