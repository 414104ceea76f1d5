/*
 * Declares the command-line arguments read by the CommandLineParser attributes: a required
 * positional session file path, an optional output path (empty by default), a thread count (4 by
 * default) and a flag to drop intermediate results.
 */
using CommandLine;
using CommandLine.Text;
using System;

namespace PerseusLibS
{
    public class CommandLineOptions
    {
        [Value(0, Required = true, MetaName = "session", HelpText = "Path to the session file.")]
        public String SessionPath { get; set; }


        [Option('o', "output-path", Required = false, HelpText = "Path to the output file.", Default = "")]
        public String OutputPath { get; set; }

        [Option('t', "thread-count", Required = false, HelpText = "Number of threads.", Default = 4)]
        public int NumThreads { get; set; }

        [Option('d', "drop-intermediate-results", Required = false, HelpText = "Drop intermediate results.", Default = false)]
        public bool Drop { get; set; }
    }
}
