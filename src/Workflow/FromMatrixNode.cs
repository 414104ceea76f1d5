/*
 * A step that turns a matrix dataset into the node's DataType, optionally with supplementary
 * matrices and networks. Start runs FromMatrix on a worker thread and waits. FromMatrix creates an
 * empty output and lets TryFromMatrix fill it with the transformer named by Name, which then hands
 * off to ActivityNode.TryFinish. Only when that succeeds are the results passed to addData,
 * supplementary ones first. Output slot 0 has the main type, slots 1 to nSupplTables are matrices
 * and any later ones are networks.
 */
using System;
using BaseLibS.Drawing;
using BaseLibS.Graph;
using BaseLibS.Graph.Network;
using BaseLibS.Param;
using PerseusApi.Document;
using BaseLibS.Api;
using System.IO;
using System.Runtime.CompilerServices;
using PerseusApi.Generic;
using PerseusApi.Matrix;
using PerseusLibS.Data;
using System.Collections.Generic;

namespace PerseusLibS.Workflow
{
	[Serializable]
	public class FromMatrixNode : ActivityNode
	{
		/// <summary>
		/// Number of supplementary matrix outputs, which decides the data type of each output slot.
		/// </summary>
		private readonly int nSupplTables;

		public int DataInId { get; }

		/// <summary>
		/// Parameterless form with no supplementary tables and input id -1.
		/// </summary>
		private FromMatrixNode()
			: this(0, -1)
		{
		}
		public FromMatrixNode(int nSupplTables, int dataInId)
		{
			this.nSupplTables = nSupplTables;
			DataInId = dataInId;
		}

		public override string TypeName => "From matrix";

		public override DataType GetInputDataType(int index)
		{
			return DataType.Matrix;
		}
		public override DataType GetOutputDataType(int index)
		{
			if (index == 0)
			{
				return DataType;
			}
			// For example, with two supplementary tables, indices 1 and 2 are Matrix and 3 is
			// Network.
			return index <= nSupplTables ? DataType.Matrix : DataType.Network;
		}

		public PerseusLibS.Data.Matrix.MatrixData GetdataIn(Dictionary<int, IData2> dataRepository)
		{
			return (PerseusLibS.Data.Matrix.MatrixData)dataRepository[DataInId];
		}

		internal void FromMatrix(Parameters parameters1, Action<InternalData> addData, Action invalidateGraphics, Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
		{
			InternalData dataOut = PerseusConstants.Create(DataType);
			IData[] supplData = null;
			// Debug builds skip the catch, so exceptions propagate instead of being reported
			// through errMsg.
			if (Utils.BuildType.debug)
			{
				if (!TryFromMatrix(dataOut, parameters1, out supplData, invalidateGraphics, errMsg, status1, progress, wm))
				{
					return;
				}
			}
			else
			{
				try
				{
					if (!TryFromMatrix(dataOut, parameters1, out supplData, invalidateGraphics, errMsg, status1, progress, wm))
					{
						return;
					}
				}
				catch (Exception ex)
				{
					if (ex is System.Threading.ThreadAbortException)
					{
						return;
					}
					errMsg(ex.Message + "\t" + ex.StackTrace);
					cleanup();
					invalidateGraphics();
					return;
				}
			}
			// Supplementary results reach addData before the main output.
			if (supplData != null)
			{
				foreach (IData supplDatum in supplData)
				{
					addData((InternalData)supplDatum);
				}
			}
			addData(dataOut);
		}
		private bool TryFromMatrix(InternalData dataOut, Parameters parameters1, out IData[] supplData, Action invalidate, Action<string> errMsg, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
		{
			// Without a parameter set nothing runs and no data is produced, so FromMatrix returns
			// before addData.
			if (parameters1 == null)
			{
				cleanup();
				invalidate();
				supplData = null;
				return false;
			}
			var t = DateTime.Now;
			status = ActivityNodeStatus.Running;
			invalidate();
			var fromMatrix = PerseusConstants.CreateFromMatrix(Name, DataType);
			IMatrixData matrix = GetdataIn(wm.dataRepository);
			// The thread count comes from the transformer for the given parameters.
			processInfo = new ProcessInfo(wm.settings, status1, progress, fromMatrix.GetMaxThreads(parameters1));
			dataOut.FromMatrixAction(matrix, fromMatrix, parameters1, processInfo, out supplData);
			// TryFinish's result decides whether FromMatrix passes the data on.
			return TryFinish(dataOut, supplData, invalidate, t, errMsg, wm);
		}

		public override void Start(Action invalidateGraphics, Action<string> errMsg, Action<IData2> addData, Action<string> status1, Action<int> progress, PerseusWorkflowModel wm)
		{
			thread = new System.Threading.Thread(() => FromMatrix(parameters, addData, invalidateGraphics, errMsg, status1, progress, wm));
			thread.Start();
			thread.Join();
		}
	}
}
