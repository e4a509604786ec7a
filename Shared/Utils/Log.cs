using System;

namespace Shared.Utils
{
    /// <summary>
    /// Writes the game's log lines to the console; errors and warnings go to the error stream.
    /// </summary>
    public static class Log
    {
        public static void WriteLine(string s)
        {
            Console.WriteLine(s);
        }

        public static void WriteError(string s)
        {
            Console.Error.WriteLine("Error: " + s);
        }

        public static void WriteErrorLine(string s)
        {
            Console.Error.WriteLine("Error: " + s);
        }

        public static void WriteWarning(string s)
        {
            Console.Error.WriteLine("Warning: " + s);
        }
    }
}
