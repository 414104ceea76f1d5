/*
 * An export step that writes the dataset with id DataInId using the export named by Name and
 * DataType. Start runs Export on a worker thread and waits for it. Outside debug builds, any
 * exception other than a thread abort is reported through errMsg, followed by cleanup and a
 * redraw. Export creates no data nodes: it only moves status to Running and then, on success, to
 * Done with the elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PerseusApi.Generic;
using PerseusApi.Document;
using BaseLibS.Api;
using BaseLibS.Param;
using BaseLibS.Graph;
using BaseLibS.Drawing;
using System.Threading;
using System.Runtime.CompilerServices;
using BaseLibS.Graph.Network;
using PerseusLibS.Data;
using PerseusLibS.Data.Image;
using Utils;

namespace PerseusLibS.Workflow
{
	[Serializable]
	public class ExportNode : ActivityNode
	{
		/// <summary>
		/// Repository key of the dataset to export, fixed at construction.
		/// </summary>
		public int DataInId { get; }

		public ExportNode(int dataInId)
		{
			DataInId = dataInId;
		}
		public override string TypeName => "Export";

		public override DataType GetInputDataType(int index)
		{
			return DataType;
		}
		public override DataType GetOutputDataType(int index)
		{
			return DataType;
		}

		internal void Export(Parameters parameters1, Action invalidate,Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
		{
			if (parameters1 == null)
			{
				cleanup();
				invalidate();
				return;
			}
			var t = DateTime.Now;
			status = ActivityNodeStatus.Running;
			invalidate();
			// The ProcessInfo is limited to one thread for exports.
			processInfo = new ProcessInfo(wm.settings, status1, progress, 1);
			var export = PerseusConstants.CreateExport(Name, DataType);
			InternalData dataIn = (InternalData)wm.dataRepository[DataInId];
			// Image and matrix inputs are read again through their typed getters; any other type
			// keeps the cast made just above.
			if (wm.dataRepository[DataInId] is ImageData)
			{
				dataIn = GetdataInImage(wm.dataRepository);
			}
			if (wm.dataRepository[DataInId] is PerseusLibS.Data.Matrix.MatrixData)
			{
				dataIn = GetdataIn(wm.dataRepository);
			}

			dataIn.ExportAction(export, parameters1, processInfo);
			var diff = DateTime.Now - t;
			if (!string.IsNullOrEmpty(processInfo.ErrString))
			{
				errMsg(processInfo.ErrString);
				cleanup();
				invalidate();
				return;
			}
			status = ActivityNodeStatus.Done;
			timeSpan = diff;
			invalidate();
		}
		public ImageData GetdataInImage(Dictionary<int, IData2> dataRepository)
		{
			return (ImageData)dataRepository[DataInId];
		}
		public PerseusLibS.Data.Matrix.MatrixData GetdataIn(Dictionary<int, IData2> dataRepository)
		{
			return (PerseusLibS.Data.Matrix.MatrixData)dataRepository[DataInId];
		}

		public override void Start(Action invalidateGraphics, Action<string> errMsg, Action<IData2> addData, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
		{
			thread = new Thread(() =>
			{
				// Debug builds skip the catch, so exceptions propagate out of the thread instead
				// of becoming error messages.
				if (BuildType.debug)
				{
					Export(parameters, invalidateGraphics, errMsg, status1, progress, wm);
					return;
				}
				try
				{
					Export(parameters, invalidateGraphics, errMsg, status1, progress, wm);
				}
				catch (Exception e)
				{
					// A thread abort is a cancellation, so no error is reported.
					if (e is ThreadAbortException)
						return;
					errMsg(e.Message + "\t" + e.StackTrace);
					cleanup();
					invalidateGraphics();
				}
			});
			thread.Start();
			thread.Join();
		}
	}
}
