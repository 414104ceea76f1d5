// Stand-in for the main window program (a host program that is not part of this code): PerseusConstants.StartNewInstance
// starts it under its file name; it only shows that it was started.
using System;
using System.IO;

namespace MainWindowStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string line = "Main window stand-in started.";
            Console.WriteLine(line);
            // A caller that does not see the console names a file in this variable to learn that the program ran.
            string log = Environment.GetEnvironmentVariable("MAIN_WINDOW_STAND_IN_LOG");
            if (!string.IsNullOrEmpty(log))
            {
                File.AppendAllText(log, line + Environment.NewLine);
            }
            return 0;
        }
    }
}
