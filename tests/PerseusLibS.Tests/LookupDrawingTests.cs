/*
 * Checks plug-in lookup, heading order, file filtering and process start on PerseusConstants, and
 * checks how WorkflowPanelModel paints a small workflow. Plug-ins are looked up by name together
 * with the interface asked for. Heading order comes from a file in the config path. A new instance
 * is seen through the log file that the started process writes to. The painting test builds a
 * workflow with one load, its data and one analysis. Window feeds that workflow to the panel,
 * Canvas records every call the panel makes, and the test compares the recorded shapes and lines
 * with exact coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BaseLibS.Api;
using BaseLibS.Drawing;
using BaseLibS.Graph;
using BaseLibS.Param;
using BaseLibS.Util;
using PerseusApi.Generic;
using PerseusApi.Matrix;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Workflow;
using Xunit;

namespace PerseusLibS.Tests
{
    public class LookupDrawingTests
    {
        [Fact]
        public void GetPluginByNameFindsByNameAndInterfaceAndThrowsForUnknownName()
        {
            Assert.Equal("Log2", PerseusConstants.CreateProcessing("Log2", DataType.Matrix).Name);
            Assert.Equal("Column means", PerseusConstants.GetPluginByName<IMatrixAnalysis>("Column means").Name);
            // "Log2" exists as a processing plug-in, so this throw shows that a name found under
            // the wrong interface fails with the same message as an unknown name.
            Assert.Equal("Could not find plugin 'Log2'",
                Assert.Throws<Exception>(() => PerseusConstants.GetPluginByName<IMatrixUpload>("Log2")).Message);
            Assert.Equal("Could not find plugin 'x'",
                Assert.Throws<Exception>(() => PerseusConstants.GetPluginByName<IActivity>("x")).Message);
        }

        [Fact]
        public void HeadingsFollowTheConfigFileWithUnlistedOnesLast()
        {
            // Four of these plug-ins carry the headings Load, Basic, Export and Analysis, and
            // "Lookup absolute values" has none, as the asserts at the end show.
            IActivityWithHeading[] plugins = {
                PerseusConstants.CreateUpload("Tab-separated matrix", DataType.Matrix),
                PerseusConstants.CreateProcessing("Log2", DataType.Matrix),
                PerseusConstants.CreateProcessing("Lookup absolute values", DataType.Matrix),
                PerseusConstants.CreateExport("Tab-separated export", DataType.Matrix),
                PerseusConstants.CreateAnalysis("Column means", DataType.Matrix)
            };
            // A random name means no config file exists yet, so the order is unspecified and the
            // result is sorted before it is compared.
            string file = Path.GetRandomFileName();
            string[] unordered = PerseusConstants.GetAllHeadings(plugins, file);
            Assert.Equal(new[] {"Analysis", "Basic", "Export", "Load"}, unordered.OrderBy(h => h));
            string path = Path.Combine(FileUtils.GetConfigPath(), file);
            Directory.CreateDirectory(FileUtils.GetConfigPath());
            // Export is listed twice and Load has spaces around it. The ordered result keeps each
            // heading once, matches the trimmed line, and appends Analysis, which the file does
            // not list, at the end.
            File.WriteAllText(path, "Export\n Load \nExport\nBasic\n");
            try
            {
                string[] ordered = PerseusConstants.GetAllHeadings(plugins, file);
                Assert.Equal(new[] {"Export", "Load", "Basic", "Analysis"}, ordered);
            }
            finally
            {
                // The file is deleted in finally so a failed assert does not leave it in the
                // shared config folder.
                File.Delete(path);
            }
            Assert.Equal(new[] {"Log2"}, PerseusConstants.GetActivitiesByHeading("Basic", plugins).Select(p => p.Name));
            Assert.Equal(new[] {"Lookup absolute values"},
                PerseusConstants.GetActivitiesWithoutHeading(plugins).Select(p => p.Name));
        }

        [Fact]
        public void GetValidFilesKeepsOneSessionOrTheTableFiles()
        {
            // A null list gives an empty result rather than an exception.
            Assert.Empty(PerseusConstants.GetValidFiles(null));
            // A single session file is kept, and its upper-case extension is still recognised.
            Assert.Equal(new[] {"a.SPS"}, PerseusConstants.GetValidFiles(new[] {"a.SPS"}));
            // With other files present, the session file is dropped, along with the null entry and
            // the .xlsx file. The csv, txt and tsv files stay in their input order.
            Assert.Equal(new[] {"b.CSV", "c.txt", "d.tsv"},
                PerseusConstants.GetValidFiles(new[] {"a.sps", "b.CSV", null, "c.txt", "d.tsv", "e.xlsx"}));
        }

        [Fact]
        public void StartNewInstanceRunsTheMainProgramFromTheProgramFolder()
        {
            string log = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // This empty folder becomes the current directory, so the start succeeds only if the
            // program is found from the program folder and not from the working directory.
            string elsewhere = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string cwd = Directory.GetCurrentDirectory();
            // The variable is set before the start so that the child process inherits it and knows
            // where to write its log line.
            Environment.SetEnvironmentVariable("MAIN_WINDOW_STAND_IN_LOG", log);
            try
            {
                Directory.SetCurrentDirectory(elsewhere);
                PerseusConstants.StartNewInstance();
                // The file exists before the line is in it.
                string Logged() => File.Exists(log) ? File.ReadAllText(log).Trim() : "";
                // Polls up to 300 times at 100 ms, which waits at most 30 seconds, and stops as
                // soon as any text is read.
                for (int i = 0; i < 300 && Logged() == ""; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal("Main window stand-in started.", Logged());
            }
            finally
            {
                // The old working directory is restored first, so the temporary folder is no
                // longer current when it is deleted.
                Directory.SetCurrentDirectory(cwd);
                Environment.SetEnvironmentVariable("MAIN_WINDOW_STAND_IN_LOG", null);
                Directory.Delete(elsewhere);
                File.Delete(log);
            }
        }

        /// <summary>
        /// Gives the panel its workflow model. UseAlternativeNames is true, so the data node is
        /// labelled from altName.
        /// </summary>
        private class Window : IMainWindow
        {
            public PerseusWorkflowModel WorkflowModel { get; set; }
            public bool UseAlternativeNames => true;
            public void EditProperties(float x, float y) { }
        }

        /// <summary>
        /// Records what is drawn: rectangles (with the pen's colour for outlines), texts and lines.
        /// </summary>
        private class Canvas : IGraphics
        {
            /// <summary>
            /// Each entry is (label, x, y, width, height). The label is "fill", "rect" plus the
            /// pen's ARGB, "image" plus the bitmap width, or the drawn text with zero size.
            /// </summary>
            public readonly List<(string, float, float, float, float)> shapes = new List<(string, float, float, float, float)>();
            public readonly List<Point2[]> lines = new List<Point2[]>();
            public void FillRectangle(Brush2 brush, float x, float y, float width, float height) =>
                shapes.Add(("fill", x, y, width, height));
            public void DrawRectangle(Pen2 pen, float x, float y, float width, float height) =>
                shapes.Add(("rect " + pen.Color.ToArgb(), x, y, width, height));
            public void DrawImage(Bitmap2 image, float x, float y, float width, float height) =>
                shapes.Add(("image " + image.Width, x, y, width, height));
            public void DrawString(string s, Font2 font, Brush2 brush, float x, float y) => shapes.Add((s, x, y, 0, 0));
            public void DrawLines(Pen2 pen, Point2[] points) => lines.Add(points);
        }

        [Fact]
        public void PanelPaintsEveryNodeTheSelectionAndTheEdges()
        {
            var wm = new PerseusWorkflowModel();
            MatrixData m = Flows.LoadMatrix(wm, "A\tB\n1\t2\n");
            wm.AddAnalysis(m.Id, PerseusConstants.CreateAnalysis("Column means", DataType.Matrix), new Parameters(), DataType.Matrix);
            ActivityNode load = wm.nodes.OfType<ActivityNode>().Single();
            DataNode data = wm.GetDataNode(m.Id, DataType.Matrix);
            data.altName = "Protein groups of the experiment";
            // Selecting the data node makes the panel draw the red selection frame that is checked
            // below.
            wm.SelectFromData(m.Id, DataType.Matrix, 0);
            var g = new Canvas();
            new WorkflowPanelModel {MainWindow = new Window {WorkflowModel = wm}}.Paint(g);

            float x = load.X, y = load.Y;
            // The load node is outlined in gold at 100 by 19, and its name is drawn 1 pixel right
            // and 3 pixels down.
            Assert.Contains(("rect " + Color2.Gold.ToArgb(), x, y, 100, 19), g.shapes);
            Assert.Contains(("Tab-separated matrix", x + 1, y + 3, 0, 0), g.shapes);
            x = data.X;
            y = data.Y;
            // The data node is 38 high: a 19-pixel top band, a 1-pixel gap, and an 18-pixel box in
            // the lower right, starting 51 pixels in and 49 wide.
            Assert.Equal((100, 38), (data.Width, data.Height));
            Assert.Contains(("fill", x, y, 100, 19), g.shapes);
            Assert.Contains(("image 16", x + 2, y + 2, 16, 16), g.shapes);
            // The 16-pixel icon sits 2 pixels in, so the text starts at x + 20. The long altName
            // is cut to "Protein groups..." to fit the node.
            Assert.Contains(("Protein groups...", x + 20, y + 3, 0, 0), g.shapes);
            Assert.Contains(("fill", x + 51, y + 20, 49, 18), g.shapes);
            // The selection frame lies one pixel outside each side: 100 + 2 = 102 wide and 38 + 2
            // = 40 high.
            Assert.Contains(("rect " + Color2.Red.ToArgb(), x - 1, y - 1, 102, 40), g.shapes);
            // The node outline is a closed polyline that starts and ends at the top-left corner
            // and passes through the top-right and bottom-left corners.
            Assert.Contains(g.lines, l => l.First().Equals(new Point2(x, y)) && l.Last().Equals(new Point2(x, y)) &&
                                          l.Contains(new Point2(x + 100, y)) && l.Contains(new Point2(x, y + 38)));
            // The edge runs from the bottom middle of the load node (x + 50, y + 19) to the top
            // middle of the data node.
            Assert.Contains(g.lines, l => l.SequenceEqual(new[] {new Point2(load.X + 50, load.Y + 19), new Point2(x + 50, y)}));
        }
    }
}
