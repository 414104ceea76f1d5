// Stand-in for the main window program (a host program that is not part of this code): PerseusConstants.StartNewInstance
// starts it under its file name; it only shows that it was started.
using System;

namespace MainWindowStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Main window stand-in started.");
            return 0;
        }
    }
}
