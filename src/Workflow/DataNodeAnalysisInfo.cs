/*
 * Describes one analysis attached to a data node: the name and type used to build it, its
 * parameters and the id of its input dataset. Start runs Analyze on a new thread and waits for it
 * to finish. Analyze creates the analysis, runs it on the dataset with a fresh ProcessInfo, and
 * then either reports the error string or records Done and the duration and hands the result, with
 * the input's id and type, to processResult. Cleanup runs before processResult on success.
 */
using System;
using PerseusApi.Generic;
using System.Threading;
using BaseLibS.Graph;
using BaseLibS.Param;
using PerseusLibS.Data;

namespace PerseusLibS.Workflow
{
	[Serializable]
	public class DataNodeAnalysisInfo
	{
		public string name;
		public DataType type;
		internal Bitmap2 image;
		public Parameters parameters;
		/// <summary>
		/// Repository key of the input dataset, read when the analysis starts.
		/// </summary>
		internal int id;
		[NonSerialized]
		public ProcessInfo processInfo;
		public TimeSpan timeSpan = TimeSpan.Zero;
		public ActivityNodeStatus status = ActivityNodeStatus.NotStarted;
		[NonSerialized]
		public Thread thread;
		[NonSerialized]
		public Action cleanup = delegate() { };
		public DataNodeAnalysisInfo(string name, DataType type, Bitmap2 image, Parameters parameters, int id)
		{
			this.name = name;
			this.image = image;
			this.parameters = parameters;
			this.id = id;
			this.type = type;
		}
		internal void Analyze(InternalData dataIn, Parameters parameters1, Action<IAnalysisResult, int, DataType> processResult, Action invalidate, Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
		{
			// Without a parameter set nothing runs and the status keeps its previous value.
			if (parameters1 == null)
			{
				cleanup?.Invoke();
				invalidate?.Invoke();
				return;
			}
			var t = DateTime.Now;
			status = ActivityNodeStatus.Running;
			invalidate?.Invoke();
			var analysis = PerseusConstants.CreateAnalysis(name, type);
			processInfo = new ProcessInfo(wm.settings, status1, progress, analysis.GetMaxThreads(parameters));
			var prcRes = dataIn.AnalysisAction(analysis, parameters1, processInfo);
			var diff = DateTime.Now - t;
			if (!string.IsNullOrEmpty(processInfo.ErrString))
			{
				errMsg(processInfo.ErrString);
				cleanup?.Invoke();
				invalidate?.Invoke();
				return;
			}
			status = ActivityNodeStatus.Done;
			timeSpan = diff;
			cleanup?.Invoke();
			processResult(prcRes, dataIn.Id, dataIn.DataType);
			invalidate?.Invoke();
		}
		public void Start(Action invalidateGraphics, Action<string> errMsg, Action<IAnalysisResult, int, DataType> processResult, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
		{
			thread = new Thread(() =>
			{
				// The dataset is looked up on the worker thread at start, so it reflects the
				// repository at that moment.
				var dataIn = (InternalData)wm.dataRepository[id];
				Analyze(dataIn, parameters, processResult, invalidateGraphics, errMsg, status1, progress, wm);
			});
			thread.Start();
			// Join makes the caller wait until the analysis has ended.
			thread.Join();
		}
	}
}
