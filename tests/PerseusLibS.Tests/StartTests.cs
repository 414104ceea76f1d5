/*
 * Checks that Program.Main refuses bad command lines. RunMain captures standard error while Main
 * runs, and the test compares Main's return code and message.
 */
using System;
using System.IO;
using PerseusLibS;
using Xunit;

namespace PerseusLibS.Tests
{
    public class StartTests
    {
        internal static (int, string) RunMain(params string[] args)
        {
            TextWriter old = Console.Error;
            var err = new StringWriter();
            Console.SetError(err);
            try
            {
                return (Program.Main(args), err.ToString());
            }
            finally
            {
                // Restoring in finally keeps later tests from writing into this capture, even when
                // Main throws.
                Console.SetError(old);
            }
        }

        [Fact]
        public void MainRefusesMissingSessionExistingOutputAndZeroThreads()
        {
            string session = Path.GetTempFileName();
            // GetTempFileName creates the file, so this output path already exists and the first
            // check with -o is refused.
            string output = Path.GetTempFileName();
            Assert.Equal((-1, "The file nothere.sps does not exist." + Environment.NewLine), RunMain("nothere.sps"));
            Assert.Equal((-1, "The file with the name " + output + " already exists." + Environment.NewLine),
                RunMain(session, "-o", output));
            // With the output gone, the next call gets past the existing-file check and reaches
            // the thread-count check.
            File.Delete(output);
            Assert.Equal((-1, "The number of threads has to be positive." + Environment.NewLine),
                RunMain(session, "-o", output, "-t", "0"));
        }
    }
}
