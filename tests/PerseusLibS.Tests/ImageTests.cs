/*
 * Tests ImageData in three ways. It checks the errors the add methods raise when the subject,
 * session or index is missing. Through Process, it checks the scope a processing step works on:
 * one selected run, each session, or each subject. It also runs a workflow that uploads image
 * text, scales it, exports it and turns run means into a matrix. Each run is a series of one-voxel
 * volumes, so a run can be compared as a plain list of numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibS.Api.Image;
using BaseLibS.Param;
using PerseusApi.Generic;
using PerseusLibS.Data.Image;
using PerseusLibS.Data.Matrix;
using PerseusLibS.Workflow;
using Xunit;

namespace PerseusLibS.Tests
{
    public class ImageTests
    {
        /// <summary>
        /// Each value becomes one 1x1x1 volume, so Series(1, 3) is a run of two volumes.
        /// </summary>
        private static float[][,,] Series(params float[] v) => v.Select(x => new float[,,] { { { x } } }).ToArray();

        /// <summary>
        /// Builds S1 with sessions a (run 1 3) and b (run 10 20) and S2 with session c (run 5 5 8), processes it with
        /// the named step the way ProcessingNode does, and returns the voxels of each run in order.
        /// </summary>
        private static float[][] Process(string name, Action<Parameters> choose = null)
        {
            var data = new ImageData(1);
            data.AddSubject("S1", new SubjectData("a", "b"));
            // The At variants take a subject and session index; AddFunc below adds to the last
            // session of the last subject, here S2's session c.
            data.AddFuncAt(0, 0, Series(1, 3), 2, 1, 1, 1);
            data.AddFuncAt(0, 1, Series(10, 20), 2, 1, 1, 1);
            data.AddSubject("S2", new SubjectData("c"));
            data.AddFunc(Series(5, 5, 8), 2, 1, 1, 1);
            IProcessing proc = PerseusConstants.CreateProcessing(name, DataType.Image);
            string err = null;
            Parameters param = data.GetProcessingParameters(proc, ref err);
            choose?.Invoke(param);
            data.ProcessingAction(proc, param, new ProcessInfo(null, null, null, 1), out _);
            // Flattens subjects, then sessions, and takes the first run of each session in that
            // order.
            return data.SelectMany(s => Enumerable.Range(0, s.SessionCount).Select(s.GetSessionAt))
                .Select(s => s.GetFuncAt(0).Data.Select(v => v[0, 0, 0]).ToArray()).ToArray();
        }

        [Fact]
        public void AddCallsRefuseMissingSubjectSessionOrIndex()
        {
            var vol = new float[1, 1, 1];
            var ser = new[] { vol };
            Action<ImageData>[] toLast =
            {
                d => d.AddAnat(vol, 1, 1, 1), d => d.AddFunc(ser, 2, 1, 1, 1), d => d.AddDwi(ser, 2, 1, 1, 1),
                d => d.AddParMap(vol, 1, 1, 1)
            };
            Action<ImageData, int, int>[] toAt =
            {
                (d, s, e) => d.AddAnatAt(s, e, vol, 1, 1, 1), (d, s, e) => d.AddDefAt(s, e, ser, 1, 1, 1),
                (d, s, e) => d.AddFuncAt(s, e, ser, 2, 1, 1, 1), (d, s, e) => d.AddDwiAt(s, e, ser, 2, 1, 1, 1),
                (d, s, e) => d.AddParMapAt(s, e, vol, 1, 1, 1)
            };
            var data = new ImageData(1);
            foreach (var add in toLast)
            {
                // With no subjects, every add without an index fails before any session check.
                Assert.Equal("Subject list is empty.", Assert.Throws<Exception>(() => add(data)).Message);
            }
            foreach (var add in toAt)
            {
                Assert.Equal("Subject Index out of range.", Assert.Throws<Exception>(() => add(data, 0, 0)).Message);
            }
            data.AddSubject("S1", new SubjectData());
            foreach (var add in toLast)
            {
                Assert.Equal("No sessions.", Assert.Throws<Exception>(() => add(data)).Message);
            }
            foreach (var add in toAt)
            {
                // Subject 0 now exists but has no session 0, while subject 1 still does not exist.
                Assert.Equal("Session Index out of range.", Assert.Throws<Exception>(() => add(data, 0, 0)).Message);
                Assert.Equal("Subject Index out of range.", Assert.Throws<Exception>(() => add(data, 1, 0)).Message);
            }
        }

        [Fact]
        public void RunStepScalesOnlyTheSelectedRun()
        {
            // Choice 1 takes an explicit run list. The path names the second session of S1 by
            // position, not by its name b, so only that run is multiplied by 3: 10 and 20 become
            // 30 and 60.
            float[][] runs = Process("Image scale voxels", p =>
            {
                var select = (SingleChoiceWithSubParams)p.GetParam("Select Runs");
                select.Value = 1;
                select.SubParams[1].GetParam("Runs").StringValue = "S1/session 2/run 1";
                p.GetParam<int>("Factor").Value = 3;
            });
            Assert.Equal(new[] { new float[] { 1, 3 }, new float[] { 30, 60 }, new float[] { 5, 5, 8 } }, runs);
        }

        [Fact]
        public void SessionStepRunsOnEachSessionOfEachSubject()
        {
            // Each session loses its own mean: a (mean 2) gives -1, 1; b (mean 15) gives -5, 5; c
            // (mean 6) gives -1, -1, 2.
            Assert.Equal(new[] { new float[] { -1, 1 }, new float[] { -5, 5 }, new float[] { -1, -1, 2 } },
                Process("Image session demean"));
        }

        [Fact]
        public void SubjectStepRunsOnEachSubject()
        {
            // Each subject is divided by its own maximum: S1 by 20 (1 gives 0.05, 10 gives 0.5),
            // S2 by 8 (5 gives 0.625).
            Assert.Equal(new[] { new[] { 0.05f, 0.15f }, new[] { 0.5f, 1f }, new[] { 0.625f, 0.625f, 1f } },
                Process("Image subject max scale"));
        }

        [Fact]
        public void WorkflowLoadsScalesRunsAndTurnsRunMeansIntoAMatrix()
        {
            var wm = new PerseusWorkflowModel();
            var before = new HashSet<int>(wm.dataRepository.Keys);
            wm.AddUpload(DataType.Image, PerseusConstants.CreateUpload("Image text upload", DataType.Image),
                new Parameters(new FileParam("File", Flows.TempFile("2 1 1 2\nsubject S1 ses-1\n1 2 3 4\n5 6\nsubject S2 ses-1\n7 9\n"))));
            Assert.Empty(Flows.Run(wm));
            var loaded = (ImageData)Flows.NewData(wm, before).Single();
            before.UnionWith(wm.dataRepository.Keys);
            IProcessing scale = PerseusConstants.CreateProcessing("Image scale voxels", DataType.Image);
            string err = null;
            // Default parameters are used; the export below shows them doubling every voxel.
            wm.AddProcessing(loaded, scale, loaded.GetProcessingParameters(scale, ref err), DataType.Image);
            Assert.Empty(Flows.Run(wm));
            var scaled = (ImageData)Flows.NewData(wm, before).Single();
            before.UnionWith(wm.dataRepository.Keys);
            wm.AddToMatrix(scaled, PerseusConstants.CreateToMatrix("Image run means", DataType.Image), new Parameters(), DataType.Image);
            string export = Flows.TempFile("");
            wm.AddExport(scaled, PerseusConstants.CreateExport("Image text export", DataType.Image), new Parameters(new FileParam("File", export)));
            Assert.Empty(Flows.Run(wm));
            // Each exported line is the run path, a tab, then its voxels.
            Assert.Equal(new[] { "S1/ses-1/1\t2 4 6 8", "S1/ses-1/2\t10 12", "S2/ses-1/1\t14 18" }, System.IO.File.ReadAllLines(export));
            var matrix = (MatrixData)Flows.NewData(wm, before).Single();
            Assert.Equal(new[] { "S1/ses-1/1", "S1/ses-1/2", "S2/ses-1/1" }, matrix.StringColumns[0]);
            // Means of the scaled runs: (2+4+6+8)/4 = 5, (10+12)/2 = 11, (14+18)/2 = 16.
            Assert.Equal(new[] { 5f, 11f, 16f }, Enumerable.Range(0, 3).Select(i => matrix.Values[i, 0]));
            // The step worked on a copy: the loaded runs are as read.
            Assert.Equal(new[] { 1f, 2f, 3f, 4f }, loaded[0].GetSessionAt(0).GetFuncAt(0).Data.SelectMany(v => v.Cast<float>()));
        }
    }
}
