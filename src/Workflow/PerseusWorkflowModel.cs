/*
 * Keeps a workflow graph of activity nodes and data nodes, along with the data items and analysis
 * results those nodes produce, and changes, runs and persists that graph. The Add... methods place
 * a new activity below an existing data node and wire it with an edge from an output slot to an
 * input slot. They set the activity to NotStarted and attach a cleanup delegate that unwires it
 * again. Run executes ready activities on a background thread until none remain, storing each
 * produced item through AddNewData, and then runs the pending analyses of finished data nodes.
 * Removal and invalidation first test whether the selection is closed upstream or downstream, then
 * change nodes, edges, dataRepository and analysisRepository together and raise DataRemoved or
 * AnalysisRemoved. SaveSession and ReadSession write and read the whole model together with a
 * version string, and keep the static serial and the instance Serial in step.
 */
using BaseLibS.Num;
using PerseusApi.Generic;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BaseLibS.Graph.Network;
using BaseLibS.Graph;
using PerseusLibS.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using BaseLibS.Param;
using BaseLibS.Drawing;
using PerseusLibS.Data.Matrix;
using PerseusApi.Matrix;
using Utils;
using Utils.Serialization;
using System.Xml.Serialization;
using BaseLibS.Util;
using PerseusApi.Utils;
using BaseLibS.Calc;
using BaseLibS.Api;
using PerseusApi.Document;
using PerseusLibS.Persistence;
using System.Runtime.Serialization;

namespace PerseusLibS.Workflow
{
    /// <summary>
    /// Manages workflow document operations including node management, execution, and data/result handling.
    /// Contains the full workflow state and provides methods for modifying and executing the workflow.
    /// </summary>
    [Serializable]
    public class PerseusWorkflowModel : NetworkGraphModel<WorkflowNode, WorkflowEdge, WorkflowContainer>
    {
        /// <summary>
        /// Used only by Paste, which hands it to the ProcessInfo it builds; nothing else in this
        /// class reads it.
        /// </summary>
        public Settings settings = new Settings();
        /// <summary>
        /// One counter shared by the whole process. SaveSession copies it into Serial, and
        /// ReadSession raises it to at least the loaded Serial, so loading an older session never
        /// moves it backwards.
        /// </summary>
        public static int serial;

        /// <summary>
        /// Gets or sets the serial number for tracking operations.
        /// </summary>
        public int Serial { get; set; }

        /// <summary>
        /// Gets or sets whether to drop intermediate results to conserve memory.
        /// </summary>
        public bool DropResults { get; set; }

        /// <summary>
        /// Dictionary storing all data items in the workflow, keyed by their unique ID.
        /// </summary>
        public Dictionary<int, IData2> dataRepository = new Dictionary<int, IData2>();

        /// <summary>
        /// Dictionary storing analysis results for each data node.
        /// </summary>
        private Dictionary<int, List<IAnalysisResult>> analysisRepository = new Dictionary<int, List<IAnalysisResult>>();

        /// <summary>
        /// Path to the folder containing the workflow session.
        /// </summary>
        public string folderPath;

        /// <summary>
        /// File name prefix for session files.
        /// </summary>
        public string fileName = Loc.Session + "1";

        /// <summary>
        /// Event fired when a data item is removed from the repository.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<(DataType DataType, int id)> DataRemoved;

        /// <summary>
        /// Event fired when an analysis result is removed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<(DataType DataType, int id, int analysisIndex)> AnalysisRemoved;

        /// <summary>
        /// Executes the workflow by processing all nodes in the correct order.
        /// Processes activity nodes first, then analysis nodes.
        /// </summary>
        public void Run(Action<string> errMsg, Action invalidateGraphics, Action<IData2> addData, Action<string> status, Action<int> progress, Action<IAnalysisResult, int, DataType> processResult, bool block = false)
        {
            // All execution happens on a new thread, so every callback passed in is invoked from
            // that thread. Run returns at once unless block is true.
            Thread thread = new Thread(() =>
            {
                // Phase one recomputes the set of ready activities on every pass, so an activity
                // becomes eligible only after the data nodes feeding it have left NotCalculated.
                // For a chain load → data A → processing → data B, the first pass can only start
                // the load; the processing step is picked up on a later pass once A is calculated.
                while (true)
                {
                    // The loop ends only when no activity is both NotStarted and fed entirely by
                    // calculated data nodes.
                    ActivityNode[] actNodes = GetNextExecutableActivityNodes();
                    if (actNodes.Length == 0)
                    {
                        break;
                    }

                    foreach (ActivityNode actNode in actNodes)
                    {
                        // Each data item an activity produces is stored in dataRepository before
                        // the caller's addData sees it, so the caller can already look it up by
                        // id. The model is passed to the node as its last argument.
                        actNode.Start(invalidateGraphics, errMsg, data =>
                        {
                            AddNewData(data, status);
                            addData?.Invoke(data);
                        }, status, progress, this);

                        // Dropping is checked after each started activity, not once at the end, so
                        // data whose consumers have all finished can be released while later
                        // activities are still pending.
                        if (DropResults)
                        {
                            CheckDrop();
                        }
                    }
                }

                // Analyses start only after phase one finds no ready activity, and only on data
                // nodes whose status is Done. This loop repeats until no NotStarted analysis is
                // left.
                while (true)
                {
                    Tuple<DataNode, int>[] analysisNodes = GetNextExecutableAnalysis();
                    if (analysisNodes.Length == 0)
                    {
                        return;
                    }

                    foreach (Tuple<DataNode, int> analysisNode in analysisNodes)
                    {
                        // Item2 is the analysis's position in the node's analysisInfos. Each
                        // result is stored in analysisRepository under the id the callback
                        // reports, and only then forwarded to processResult.
                        analysisNode.Item1.StartAnalysis(analysisNode.Item2, invalidateGraphics, errMsg, (result, id, dataType) =>
                        {
                            AddAnalysisResult(id, result);
                            processResult?.Invoke(result, id, dataType);
                        }, status, progress, this);
                    }
                }
            });
            thread.Start();
            // With block set, the caller waits here until both phases have finished.
            if (block)
            {
                thread.Join();
            }
        }

        /// <summary>
        /// Adds an analysis result to the repository.
        /// </summary>
        public void AddAnalysisResult(int id, IAnalysisResult result)
        {
            // Appends to the list kept under id, so several analyses of one data node accumulate
            // in the order they report.
            ArrayUtils.Add(analysisRepository, id, result);
        }

        /// <summary>
        /// Checks if an analysis result exists for the given ID.
        /// </summary>
        public bool ContainsAnalysisResult(int id)
        {
            // Tests only for the key, so an id whose list has been emptied by
            // RemoveAnalysisResultAt still counts as present.
            return analysisRepository.ContainsKey(id);
        }

        /// <summary>
        /// Removes an analysis result from the repository.
        /// </summary>
        public void RemoveAnalysisResult(int id)
        {
            // Drops every result stored for id at once. RemoveAnalysisResultAt removes a single
            // entry instead.
            analysisRepository.Remove(id);
        }

        /// <summary>
        /// Gets all analysis results for the specified ID.
        /// </summary>
        public List<IAnalysisResult> GetAnalysisResults(int id)
        {
            // The dictionary indexer throws KeyNotFoundException when nothing is stored for id, so
            // callers need ContainsAnalysisResult first if the id may be missing.
            return analysisRepository[id];
        }

        /// <summary>
        /// Removes a specific analysis result at the given index.
        /// </summary>
        private void RemoveAnalysisResultAt(int id, int analysisIndex)
        {
            // Does nothing when the id is unknown or the index is past the end. The index is
            // zero-based and matches the analysis's position on the data node; RemoveSelectedNodes
            // passes selectedComponent - 1.
            if (analysisRepository.TryGetValue(id, out List<IAnalysisResult> results) && analysisIndex < results.Count)
            {
                results.RemoveAt(analysisIndex);
            }
        }

        /// <summary>
        /// Drops unused data to conserve memory.
        /// Removes the data of data nodes whose own analyses and downstream consumers are all completed.
        /// </summary>
        private void CheckDrop()
        {
            // Every data node is scanned. A node is dropped only if its data is still held and
            // IsNotNeeded agrees.
            foreach (DataNode dataNode in GetDataNodes())
            {
                if (dataRepository.ContainsKey(dataNode.id) && IsNotNeeded(dataNode))
                {
                    // The data object is cleared before its entry is removed, and the node goes
                    // back to NotCalculated. DataRemoved then tells listeners that the id's data
                    // is gone.
                    dataRepository[dataNode.id].Clear();
                    dataRepository.Remove(dataNode.id);
                    dataNode.status = DataNodeStatus.NotCalculated;
                    DataRemoved?.Invoke(this, (dataNode.DataType, dataNode.id));
                }
            }
        }

        /// <summary>
        /// Checks if a data node's data is no longer needed by its own analyses or any downstream activity.
        /// </summary>
        private bool IsNotNeeded(DataNode node)
        {
            // Any unfinished analysis on the node keeps its data.
            if (node.analysisInfos.Any(a => a.status != ActivityNodeStatus.Done))
            {
                return false;
            }
            // n counts outgoing edges so that a node with no consumers at all returns false and
            // keeps its data. Two edges, both into Done activities, give n = 2 and a result of
            // true; no edges gives n = 0 and a result of false.
            int n = 0;
            foreach (List<WorkflowEdge> edges in node.outputEdges)
            {
                foreach (WorkflowEdge edge in edges)
                {
                    n++;
                    WorkflowNode nextNode = edge.ToNode;
                    // Only activity targets are checked. Edges into other kinds of node, such as
                    // data nodes hanging from analysis outputs, never hold the data back.
                    if (nextNode is ActivityNode actNode && actNode.status != ActivityNodeStatus.Done)
                    {
                        return false;
                    }
                }
            }
            return n > 0;
        }

        /// <summary>
        /// Gets activity nodes that are ready to execute (all input data is available).
        /// </summary>
        private ActivityNode[] GetNextExecutableActivityNodes()
        {
            // Ready means NotStarted, with every input edge coming from a data node that is not
            // NotCalculated. An activity with no input edges, such as a load node, is ready
            // immediately.
            ActivityNode[] actNodes = GetNonExecutedActivityNodes();
            List<ActivityNode> executable = new List<ActivityNode>();
            foreach (ActivityNode actNode in actNodes)
            {
                bool valid = true;
                foreach (WorkflowEdge edge in actNode.inputEdges)
                {
                    // An input slot that was never filled, or was nulled by RemoveEdge, keeps the
                    // activity waiting. Any status other than NotCalculated counts as available.
                    DataNode dataNode = (DataNode)edge?.FromNode;
                    if (dataNode == null || dataNode.status == DataNodeStatus.NotCalculated)
                    {
                        valid = false;
                        break;
                    }
                }
                if (valid)
                {
                    executable.Add(actNode);
                }
            }
            return executable.ToArray();
        }

        /// <summary>
        /// Gets analysis nodes that are ready to execute.
        /// </summary>
        private Tuple<DataNode, int>[] GetNextExecutableAnalysis()
        {
            // Collects one (data node, analysis index) pair for each NotStarted analysis on a data
            // node that has finished.
            List<Tuple<DataNode, int>> analysisInfos = new List<Tuple<DataNode, int>>();
            DataNode[] dataNodes = GetFinishedDataNodesWithAnalysis();
            foreach (DataNode dataNode in dataNodes)
            {
                // i is the analysis's index in analysisInfos. Run passes it back unchanged to
                // StartAnalysis.
                for (int i = 0; i < dataNode.AnalysisCount; i++)
                {
                    if (dataNode.analysisInfos[i].status == ActivityNodeStatus.NotStarted)
                    {
                        analysisInfos.Add(new Tuple<DataNode, int>(dataNode, i));
                    }
                }
            }
            return analysisInfos.ToArray();
        }

        /// <summary>
        /// Gets all activity nodes that have not been executed yet.
        /// </summary>
        private ActivityNode[] GetNonExecutedActivityNodes()
        {
            // Only NotStarted activities are returned, so running and finished ones are never
            // restarted.
            List<ActivityNode> actNodes = new List<ActivityNode>();
            foreach (WorkflowNode node in nodes)
            {
                if (!(node is ActivityNode actNode))
                {
                    continue;
                }
                if (actNode.status == ActivityNodeStatus.NotStarted)
                {
                    actNodes.Add(actNode);
                }
            }
            return actNodes.ToArray();
        }

        /// <summary>
        /// Gets all data nodes that are finished and have analyses.
        /// </summary>
        private DataNode[] GetFinishedDataNodesWithAnalysis()
        {
            List<DataNode> dataNodes = new List<DataNode>();
            foreach (WorkflowNode node in nodes)
            {
                if (!(node is DataNode dataNode))
                {
                    continue;
                }
                // A data node qualifies only when it has at least one analysis and its status is
                // Done.
                if (dataNode.AnalysisCount > 0 && dataNode.status == DataNodeStatus.Done)
                {
                    dataNodes.Add(dataNode);
                }
            }
            return dataNodes.ToArray();
        }

        /// <summary>
        /// Gets all data nodes in the workflow.
        /// </summary>
        private DataNode[] GetDataNodes()
        {
            List<DataNode> dataNodes = new List<DataNode>();
            foreach (WorkflowNode node in nodes)
            {
                if (node is DataNode dataNode)
                {
                    dataNodes.Add(dataNode);
                }
            }
            return dataNodes.ToArray();
        }

        /// <summary>
        /// Removes an edge from the workflow and cleans up connected nodes.
        /// </summary>
        private void RemoveEdge(WorkflowEdge edge)
        {
            // The edge leaves the graph's edge set, the source's output list for its slot, and the
            // target's input slot. The input slot is set to null rather than removed, so the
            // target's input positions stay fixed.
            Remove(edge);
            edge.FromNode.outputEdges[edge.FromOutputIndex].Remove(edge);
            edge.ToNode.inputEdges[edge.ToInputIndex] = null;
        }

        /// <summary>
        /// Cancels the currently selected activity if it is running.
        /// </summary>
        public void CancelSelectedActivity(Action<string> errMsg, Func<string, bool> confirm)
        {
            ThreadSafeHashSet<WorkflowNode> selection = selectedNodes;
            // Cancelling acts on exactly one node; an empty or multiple selection is rejected.
            if (selection.Count == 0 || selection.Count > 1)
            {
                errMsg("Please select exactly one activity node.");
                return;
            }
            // The selection is copied to an array to read its single member.
            if (!(selection.ToArray()[0] is ActivityNode activity))
            {
                errMsg("Please select an activity node.");
                return;
            }
            if (activity.status != ActivityNodeStatus.Running)
            {
                errMsg("The selected activity is not running.");
                return;
            }
            if (confirm("Are you sure that you want to stop the selected activity?"))
            {
                // Abort is called only when the user confirms.
                activity.Abort();
            }
        }

        /// <summary>
        /// Gives every activity node the cleanup that the Add... calls give it: the node and its input edges are
        /// removed.
        /// </summary>
        private void RestoreCleanups()
        {
            // SetData and ReadSession call this after the node set has been replaced, so each
            // loaded activity gets a cleanup bound to this model. Unlike the per-kind delegates
            // set by the Add... methods, this one removes every non-null input edge, however many
            // there are.
            foreach (ActivityNode actNode in nodes.OfType<ActivityNode>())
            {
                actNode.cleanup = delegate
                {
                    Remove(actNode);
                    // The edges are copied first because RemoveEdge writes null into the same
                    // inputEdges slots.
                    foreach (WorkflowEdge edge in actNode.inputEdges.Where(e => e != null).ToArray())
                    {
                        RemoveEdge(edge);
                    }
                };
            }
        }

        /// <summary>
        /// Aborts all running activities in the workflow.
        /// </summary>
        public void Abort()
        {
            // Only running activities are aborted. Any exception from one Abort is swallowed, so
            // the remaining activities are still aborted.
            foreach (ActivityNode actNode in nodes.OfType<ActivityNode>().Where(a => a.status == ActivityNodeStatus.Running))
            {
                try
                {
                    actNode.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Selects a data node based on its ID, type, and selection index.
        /// </summary>
        public void SelectFromData(int id, DataType type, int selectedIndex)
        {
            // The selection is cleared before the search, so an id that matches nothing leaves
            // nothing selected.
            selectedNodes.Clear();
            foreach (WorkflowNode node in nodes)
            {
                // A match needs both the data type and the id.
                if (!(node is DataNode dataNode) || dataNode.DataType != type)
                {
                    continue;
                }
                if (dataNode.id == id)
                {
                    Select(node);
                    FireSelectionChange(false, selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the currently selected nodes from the workflow.
        /// </summary>
        public void RemoveSelectedNodes(Action<string> errMsg, Func<string, bool> confirm)
        {
            // Special case: removing a data analysis from a data node with analysis
            if (selectedNodes.Count == 1 && selectedNodes.ToArray()[0] is DataNode dataNode)
            {
                // Component 0 is the node's own data, and a value n above 0 names analysis n - 1.
                // For example, component 2 means analysis index 1 and output slot 2.
                int selectedComponent = dataNode.selectedComponent;
                if (selectedComponent > 0)
                {
                    // Results taken from an analysis hang off output slot 1 + analysis index (see
                    // AddDataFromAnalysis), so any edge in that slot blocks removal.
                    if (dataNode.outputEdges[dataNode.selectedComponent].Count > 0)
                    {
                        errMsg("Cannot remove the selected data analysis because it has downstream elements. Please remove them first.");
                        return;
                    }

                    // The analysis is removed from the node and its stored result at the same
                    // index, keeping analysisRepository lists aligned with the node's analyses.
                    dataNode.RemoveSelectedAnalysis();
                    int analysisIndex = selectedComponent - 1;
                    RemoveAnalysisResultAt(dataNode.id, analysisIndex);
                    AnalysisRemoved?.Invoke(this, (dataNode.DataType, dataNode.id, analysisIndex));
                    return;
                }
            }

            // Validation: check downstream/upstream completeness
            bool downstreamComplete = SelectionIsDownstreamComplete();
            bool upstreamComplete = SelectionIsUpstreamComplete();
            // Deleting is allowed when the selection is closed either downstream or upstream. In A
            // → B → C, selecting only B fails both tests, while selecting B and C is downstream
            // complete.
            if (!downstreamComplete && !upstreamComplete)
            {
                errMsg("Cannot delete selected nodes. There are unselected nodes upstream and downstream from selected nodes.");
                return;
            }

            // No node is removed while any selected activity is running.
            if (SelectionIsRunning())
            {
                errMsg("Cannot delete selected nodes. At least one activity is running.");
                return;
            }

            if (!confirm("Are you sure that you want to remove the selected nodes?"))
            {
                return;
            }

            // Sets are used because an edge between two selected nodes is reached from both ends
            // but must be unwired only once.
            HashSet<WorkflowEdge> removeEdges = new HashSet<WorkflowEdge>();
            HashSet<WorkflowNode> removedNodes = new HashSet<WorkflowNode>();
            foreach (WorkflowNode node in selectedNodes)
            {
                foreach (WorkflowEdge edge in node.inputEdges)
                {
                    if (edge != null)
                    {
                        removeEdges.Add(edge);
                    }
                }
                foreach (List<WorkflowEdge> outputs in node.outputEdges)
                {
                    foreach (WorkflowEdge edge in outputs)
                    {
                        if (edge != null)
                        {
                            removeEdges.Add(edge);
                        }
                    }
                }
                // Nodes leave the graph inside this loop, but their edges are unwired only after
                // it, from the collected set.
                Remove(node);
                removedNodes.Add(node);
                if (node is DataNode removedDataNode)
                {
                    // A visualization data node keeps its dataRepository entry, yet DataRemoved is
                    // raised for every removed data node.
                    if (!(removedDataNode is VisualizationDataNode))
                    {
                        dataRepository.Remove(removedDataNode.id);
                    }
                    DataRemoved?.Invoke(this, (removedDataNode.DataType, removedDataNode.id));
                }
            }
            // Forces a garbage collection once the removed data items are no longer referenced by
            // the repository.
            GC.Collect();
            // Deselection happens after the loop that walks selectedNodes, so that set is not
            // changed while it is enumerated.
            foreach (WorkflowNode node in removedNodes)
            {
                Deselect(node);
            }
            // Each edge is unwired from both ends, including unselected neighbours, which end up
            // with a null input slot or a shorter output list. The edge then drops its references
            // to both nodes.
            foreach (WorkflowEdge edge in removeEdges)
            {
                RemoveEdge(edge);
                edge.FromNode = null;
                edge.ToNode = null;
            }
        }

        /// <summary>
        /// Removes results from selected nodes, keeping the nodes but resetting their status.
        /// </summary>
        public void InvalidateResults(Action<string> errMsg, Func<string, bool> confirm)
        {
            // An empty selection is rejected up front.
            if (selectedNodes.Count == 0)
            {
                errMsg("Please select some rows.");
                return;
            }

            // Only downstream completeness is required: anything computed from an invalidated node
            // must be invalidated along with it.
            bool downstreamComplete = SelectionIsDownstreamComplete();
            if (!downstreamComplete)
            {
                errMsg("Cannot remove selected results. There are unselected nodes downstream from selected nodes.");
                return;
            }

            if (SelectionIsRunning())
            {
                errMsg("Cannot delete selected results. At least one activity is running.");
                return;
            }

            // Every selected data node must have all its parents selected as well, so the top of
            // the selection consists of activities that can run again and rebuild the data.
            if (!SelectionTopEndsWithActivities())
            {
                errMsg("There are data nodes with unselected parents.");
                return;
            }

            // A null confirm skips the question and invalidates straight away.
            if (confirm != null && !confirm("Are you sure that you want to remove the selected results?"))
            {
                return;
            }

            foreach (WorkflowNode node in selectedNodes)
            {
                if (node is ActivityNode actNode)
                {
                    // A reset activity is picked up again by the next Run once its inputs are
                    // calculated.
                    actNode.status = ActivityNodeStatus.NotStarted;
                    continue;
                }
                // Every selected node that is not an activity node is handled as a data node.
                DataNode dataNode = (DataNode)node;
                dataNode.status = DataNodeStatus.NotCalculated;
                // The node's analyses go back to NotStarted so that they run again once the data
                // has been recomputed.
                for (int i = 0; i < dataNode.AnalysisCount; i++)
                {
                    dataNode.analysisInfos[i].status = ActivityNodeStatus.NotStarted;
                }
                // A visualization data node keeps both its repository entry and its analysis
                // results; other data nodes lose both.
                if (!(dataNode is VisualizationDataNode) && dataRepository.ContainsKey(dataNode.id))
                {
                    dataRepository.Remove(dataNode.id);
                }
                if (!(dataNode is VisualizationDataNode) && ContainsAnalysisResult(dataNode.id))
                {
                    RemoveAnalysisResult(dataNode.id);
                }
                // DataRemoved is raised for every invalidated data node, visualization nodes
                // included.
                DataRemoved?.Invoke(this, (dataNode.DataType, dataNode.id));
            }
        }

        /// <summary>
        /// Reorganizes the workflow layout by repositioning all nodes.
        /// </summary>
        public void Relayout()
        {
            // Load nodes, and any node without valid inputs, become heads. Every other node goes
            // into remaining, to be placed when it is reached from a head.
            IEnumerable<WorkflowNode> headNodes = GetHeadNodes(out HashSet<WorkflowNode> remainingNodes);
            // The node set is emptied and refilled so that AddNode's overlap check sees only the
            // nodes already placed again.
            nodes.Clear();
            foreach (WorkflowNode headNode in headNodes)
            {
                // Every head starts at (30, 30) and AddNode pushes it right past each overlap.
                // With heads 100 wide, the first stays at X = 30 and the second moves to 30 + 100
                // + 10 = 140.
                headNode.X = 30f;
                headNode.Y = 30f;
                AddNode(headNode);
                AddChildren(headNode, remainingNodes);
            }
        }

        /// <summary>
        /// Sets the workflow data from a serialized workflow model.
        /// </summary>
        public void SetData(WorkflowData workflowData)
        {
            // Edges and nodes are replaced wholesale from the loaded data, together with the
            // canvas size. RestoreCleanups then binds a cleanup for each activity to this model.
            edges = new ThreadSafeHashSet<WorkflowEdge>(workflowData.Edges);
            nodes = new ThreadSafeHashSet<WorkflowNode>(workflowData.Nodes);
            Width = workflowData.width;
            Height = workflowData.height;
            RestoreCleanups();
        }

        /// <summary>
        /// Adds an export activity to the workflow.
        /// </summary>
        public void AddExport(InternalData dataIn, IExport export, Parameters parameters)
        {
            // Throws if no data node with this id and type exists.
            DataNode dataNode = GetDataNode(dataIn.Id, dataIn.DataType);
            ExportNode expNode = dataIn.CreateExportNode();
            expNode.parameters = parameters;
            expNode.X = dataNode.X;
            // The new node goes 19 units below its source data node, then AddNode shifts it right
            // for as long as it overlaps another node.
            expNode.Y = dataNode.Y + dataNode.Height + 19f;
            expNode.Name = export.Name;

            // The edge runs from output slot 0 of the data node to input slot 0 of the new node.
            // Both nodes and the graph's edge set hold a reference to it.
            WorkflowEdge edge = dataIn.CreateWorkflowEdge();
            dataNode.AddEdgeToOutput(edge, 0);
            edge.FromNode = dataNode;
            edge.FromOutputIndex = 0;
            edge.ToNode = expNode;
            edge.ToInputIndex = 0;
            expNode.SetEdgeToInput(edge, 0);
            Add(edge);

            AddNode(expNode);
            expNode.status = ActivityNodeStatus.NotStarted;
            // The cleanup removes the node and its single input edge.
            expNode.cleanup = delegate
            {
                Remove(expNode);
                RemoveEdge(edge);
            };
        }

        /// <summary>
        /// Adds an upload activity to the workflow.
        /// </summary>
        public void AddUpload(DataType dataType, IUpload upload, Parameters parameters)
        {
            // The InternalData made here is used only to create a load node of the matching type;
            // the model keeps no other reference to it.
            InternalData tempData = PerseusConstants.Create(dataType, -1);
            LoadNode loadNode = tempData.CreateLoadNode(upload.NumSupplTables);
            loadNode.parameters = parameters;
            loadNode.X = 30f;
            loadNode.Y = 30f;
            loadNode.Name = upload.Name;

            AddNode(loadNode);
            loadNode.EnsureOutput(0);
            loadNode.status = ActivityNodeStatus.NotStarted;
            // A load node has no input edge, so its cleanup only removes the node.
            loadNode.cleanup = delegate
            {
                Remove(loadNode);
            };
        }

        /// <summary>
        /// Adds a processing activity to the workflow.
        /// </summary>
        public void AddProcessing(InternalData dataIn, IProcessing processing, Parameters parameters, DataType type)
        {
            // The source node is looked up with the given type, while the edge comes from dataIn.
            DataNode dataNode = GetDataNode(dataIn.Id, type);
            ProcessingNode procNode = dataIn.CreateProcessingNode(processing.NumSupplTables);
            procNode.parameters = parameters;
            procNode.X = dataNode.X;
            procNode.Y = dataNode.Y + dataNode.Height + 19f;
            procNode.Name = processing.Name;

            WorkflowEdge edge = dataIn.CreateWorkflowEdge();
            dataNode.AddEdgeToOutput(edge, 0);
            edge.FromNode = dataNode;
            edge.FromOutputIndex = 0;
            edge.ToNode = procNode;
            edge.ToInputIndex = 0;
            procNode.SetEdgeToInput(edge, 0);
            Add(edge);

            AddNode(procNode);
            // The count passed is the number of supplementary tables plus documents; for example,
            // 2 tables and 1 document pass 3.
            procNode.EnsureOutput(processing.NumSupplTables + processing.NumDocuments);
            procNode.status = ActivityNodeStatus.NotStarted;
            procNode.cleanup = delegate
            {
                Remove(procNode);
                RemoveEdge(edge);
            };
        }

        /// <summary>
        /// Adds an analysis to a data node.
        /// </summary>
        public void AddAnalysis(int id, IAnalysis analysis, Parameters parameters, DataType type)
        {
            DataNode dataNode = GetDataNode(id, type);
            // The analysis becomes an entry on the data node itself rather than a separate node.
            // ChangeSize is then applied to that node.
            dataNode.AddAnalysis(analysis.Name, type, analysis.DisplayImage, parameters);
            ChangeSize(dataNode);
        }

        /// <summary>
        /// Adds data resulting from an analysis to the workflow.
        /// </summary>
        public void AddDataFromAnalysis(IData2 data, DataNode inNode, int resultIndex)
        {
            // Results hang from output slot 1 + resultIndex, while slot 0 is the node's own output
            // used by activities. resultIndex 0 therefore uses slot 1.
            WorkflowEdge edge = data.CreateWorkflowEdge();
            inNode.AddEdgeToOutput(edge, 1 + resultIndex);
            edge.FromNode = inNode;
            edge.FromOutputIndex = 1 + resultIndex;

            // The new data node is placed under the source, fed through input slot 0, and becomes
            // the only selected node.
            DataNode dataNode = data.CreateDataNode();
            dataNode.X = inNode.X;
            dataNode.Y = inNode.Y + inNode.Height + 19f;
            edge.ToNode = dataNode;
            edge.ToInputIndex = 0;
            dataNode.SetEdgeToInput(edge, 0);
            dataNode.EnsureOutput(0);
            AddNode(dataNode);
            Add(edge);
            selectedNodes.Clear();
            selectedNodes.Add(dataNode);
        }

        /// <summary>
        /// Adds a "to matrix" activity to the workflow.
        /// </summary>
        public void AddToMatrix(InternalData dataIn, IToMatrix processing, Parameters parameters, DataType type)
        {
            DataNode dataNode = GetDataNode(dataIn.Id, type);
            ToMatrixNode procNode = dataIn.CreateToMatrixNode(processing.NumSupplTables);
            procNode.parameters = parameters;
            procNode.X = dataNode.X;
            procNode.Y = dataNode.Y + dataNode.Height + 19f;
            procNode.Name = processing.Name;

            WorkflowEdge edge = dataIn.CreateWorkflowEdge();
            dataNode.AddEdgeToOutput(edge, 0);
            edge.FromNode = dataNode;
            edge.FromOutputIndex = 0;
            edge.ToNode = procNode;
            edge.ToInputIndex = 0;
            procNode.SetEdgeToInput(edge, 0);
            Add(edge);

            AddNode(procNode);
            procNode.EnsureOutput(processing.NumSupplTables + processing.NumDocuments);
            procNode.status = ActivityNodeStatus.NotStarted;
            procNode.cleanup = delegate
            {
                Remove(procNode);
                RemoveEdge(edge);
            };
        }

        /// <summary>
        /// Adds a "merge with matrix" activity to the workflow.
        /// </summary>
        public void AddMergeWithMatrix(InternalData dataIn, MatrixData mdata, IMergeWithMatrix processing, Parameters parameters, DataType type)
        {
            // The source node is found twice: once with type, for placing the new node, and once
            // with dataIn.DataType, as the edge source.
            DataNode dataNode = GetDataNode(dataIn.Id, type);
            MergeWithMatrixNode procNode = dataIn.CreateMergeWithMatrixNode(processing.NumSupplTables);
            procNode.DataInId = dataIn.Id;
            procNode.MatrixInId = mdata.Id;
            procNode.parameters = parameters;
            procNode.X = dataNode.X;
            procNode.Y = dataNode.Y + dataNode.Height + 19f;
            procNode.Name = processing.Name;

            DataNode dataInNode = GetDataNode(dataIn.Id, dataIn.DataType);
            // Input slot 0 receives dataIn's node and slot 1 the matrix's node; both edges leave
            // output slot 0 of their source.
            WorkflowEdge dataEdge = new WorkflowEdge
            {
                DataType = DataType.Matrix,
                ToInputIndex = 0,
                ToNode = procNode,
                FromOutputIndex = 0,
                FromNode = dataInNode
            };
            DataNode matrixNode = GetDataNode(mdata.Id, mdata.DataType);
            WorkflowEdge matrixEdge = new WorkflowEdge
            {
                DataType = DataType.Matrix,
                ToInputIndex = 1,
                ToNode = procNode,
                FromOutputIndex = 0,
                FromNode = matrixNode
            };
            edges.Add(dataEdge);
            edges.Add(matrixEdge);
            dataInNode.AddEdgeToOutput(dataEdge, 0);
            matrixNode.AddEdgeToOutput(matrixEdge, 0);
            procNode.SetEdgeToInput(dataEdge, 0);
            procNode.SetEdgeToInput(matrixEdge, 1);

            AddNode(procNode);
            procNode.EnsureOutput(processing.NumSupplTables + processing.NumDocuments);
            procNode.status = ActivityNodeStatus.NotStarted;
            // The cleanup unwires both input edges along with the node.
            procNode.cleanup = delegate
            {
                Remove(procNode);
                RemoveEdge(dataEdge);
                RemoveEdge(matrixEdge);
            };
        }

        /// <summary>
        /// Adds a "from matrix" activity to the workflow.
        /// </summary>
        public void AddFromMatrix(MatrixData dataIn, IFromMatrix processing, Parameters parameters, DataType type)
        {
            // A data object of the target type creates the node, and the node is given the source
            // matrix's id.
            InternalData data = PerseusConstants.Create(type);
            DataNode matDataNode = GetDataNode(dataIn.Id, DataType.Matrix);
            FromMatrixNode procNode = data.CreateFromMatrixNode(processing.NumSupplTables, dataIn.Id);
            procNode.parameters = parameters;
            procNode.X = matDataNode.X;
            procNode.Y = matDataNode.Y + matDataNode.Height + 19f;
            procNode.Name = processing.Name;

            WorkflowEdge edge = dataIn.CreateWorkflowEdge();
            matDataNode.AddEdgeToOutput(edge, 0);
            edge.FromNode = matDataNode;
            edge.FromOutputIndex = 0;
            edge.ToNode = procNode;
            edge.ToInputIndex = 0;
            procNode.SetEdgeToInput(edge, 0);
            edges.Add(edge);

            AddNode(procNode);
            procNode.EnsureOutput(processing.NumSupplTables + processing.NumDocuments);
            procNode.status = ActivityNodeStatus.NotStarted;
            procNode.cleanup = delegate
            {
                Remove(procNode);
                RemoveEdge(edge);
            };
        }

        /// <summary>
        /// Adds a multi-processing activity to the workflow.
        /// </summary>
        public void AddMultiProcessing(InternalData[] data, IMultiProcessing processing, Parameters parameters)
        {
            // The node is created from the first input, so data must hold at least one item.
            MultiProcessingNode procNode = data[0].CreateMultiProcessingNode(processing.NumSupplTables);
            WorkflowEdge[] inputEdges = new WorkflowEdge[data.Length];
            DataNode[] dataNodes = new DataNode[data.Length];
            int[] ids = new int[data.Length];
            for (int i = 0; i < inputEdges.Length; i++)
            {
                ids[i] = data[i].Id;
                WorkflowEdge edge = new WorkflowEdge
                {
                    DataType = DataType.Matrix
                };
                inputEdges[i] = edge;
                dataNodes[i] = GetDataNode(data[i].Id, data[i].DataType);
                dataNodes[i].AddEdgeToOutput(edge, 0);
                edge.FromNode = dataNodes[i];
                edge.FromOutputIndex = 0;
                edge.ToNode = procNode;
                // Input slot i matches position i in data, and dataInIds records the ids in the
                // same order.
                edge.ToInputIndex = i;
                procNode.SetEdgeToInput(edge, i);
                edges.Add(edge);
            }

            procNode.dataInIds = ids;
            procNode.parameters = parameters;
            // The node is placed below the first input's data node.
            procNode.X = dataNodes[0].X;
            procNode.Y = dataNodes[0].Y + dataNodes[0].Height + 19f;
            procNode.Name = processing.Name;

            AddNode(procNode);
            procNode.EnsureOutput(processing.NumSupplTables + processing.NumDocuments);
            procNode.status = ActivityNodeStatus.NotStarted;
            // The cleanup unwires every input edge created in the loop above.
            procNode.cleanup = delegate
            {
                Remove(procNode);
                foreach (WorkflowEdge edge in inputEdges)
                {
                    RemoveEdge(edge);
                }
            };
        }

        /// <summary>
        /// Adds a visualization activity to the workflow.
        /// </summary>
        public void AddVisualization(InternalData[] data, IVisualization visualization, Parameters parameters)
        {
            // Visualization activities are built directly with fixed fill and line colours rather
            // than from the input data.
            VisualizationActivityNode actNode = new VisualizationActivityNode
            {
                FillColor = Color2.FromArgb(255, 240, 255, 240),
                LineColor = Color2.ForestGreen
            };
            WorkflowEdge[] inputEdges = new WorkflowEdge[data.Length];
            DataNode[] dataNodes = new DataNode[data.Length];
            int[] ids = new int[data.Length];
            for (int i = 0; i < inputEdges.Length; i++)
            {
                ids[i] = data[i].Id;
                WorkflowEdge workflowEdge = new WorkflowEdge
                {
                    DataType = DataType.Matrix
                };
                inputEdges[i] = workflowEdge;
                dataNodes[i] = GetDataNode(data[i].Id, data[i].DataType);
                dataNodes[i].AddEdgeToOutput(workflowEdge, 0);
                workflowEdge.FromNode = dataNodes[i];
                workflowEdge.FromOutputIndex = 0;
                workflowEdge.ToNode = actNode;
                workflowEdge.ToInputIndex = i;
                actNode.SetEdgeToInput(workflowEdge, i);
                edges.Add(workflowEdge);
            }

            actNode.dataInIds = ids;
            actNode.parameters = parameters;
            actNode.X = dataNodes[0].X;
            actNode.Y = dataNodes[0].Y + dataNodes[0].Height + 19f;
            actNode.Name = visualization.Name;

            AddNode(actNode);
            // No output count beyond 0 is requested, unlike the processing kinds.
            actNode.EnsureOutput(0);
            actNode.status = ActivityNodeStatus.NotStarted;
            actNode.cleanup = delegate
            {
                Remove(actNode);
                foreach (WorkflowEdge edge in inputEdges)
                {
                    RemoveEdge(edge);
                }
            };
        }

        /// <summary>
        /// Completes selection downstream - adds all descendants of selected nodes to selection.
        /// </summary>
        public void CompleteSetectionDownstream()
        {
            // Both public variants widen the live selection in place.
            CompleteSetectionDownstream(selectedNodes);
        }

        /// <summary>
        /// Completes selection upstream - adds all ancestors of selected nodes to selection.
        /// </summary>
        public void CompleteSelectionUpstream()
        {
            CompleteSelectionUpstream(selectedNodes);
        }

        /// <summary>
        /// Checks if any selected nodes are currently running.
        /// </summary>
        private bool SelectionIsRunning()
        {
            // True as soon as one selected activity is Running.
            foreach (WorkflowNode node in selectedNodes)
            {
                if (node is ActivityNode actNode && actNode.status == ActivityNodeStatus.Running)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds all children of a parent node to the workflow.
        /// </summary>
        private void AddChildren(WorkflowNode parent, ICollection<WorkflowNode> remainingNodes)
        {
            // Depth-first: each child not yet placed goes 19 units below its parent and is removed
            // from remaining, so a node reached through several parents is placed only at its
            // first visit.
            foreach (List<WorkflowEdge> outputs in parent.outputEdges)
            {
                foreach (WorkflowEdge child in outputs)
                {
                    WorkflowNode childNode = child.ToNode;
                    if (!remainingNodes.Contains(childNode))
                    {
                        continue;
                    }
                    childNode.X = parent.X;
                    childNode.Y = parent.Y + parent.Height + 19f;
                    AddNode(childNode);
                    remainingNodes.Remove(childNode);
                    AddChildren(childNode, remainingNodes);
                }
            }
        }

        /// <summary>
        /// Gets the head nodes (nodes with no parents) of the workflow.
        /// </summary>
        private IEnumerable<WorkflowNode> GetHeadNodes(out HashSet<WorkflowNode> remaining)
        {
            List<WorkflowNode> headNodes = new List<WorkflowNode>();
            remaining = new HashSet<WorkflowNode>();
            foreach (WorkflowNode node in nodes)
            {
                // A LoadNode counts as a head whatever its inputs are; any other node is a head
                // when its ValidInputCount is 0.
                if (node is LoadNode || node.ValidInputCount == 0)
                {
                    headNodes.Add(node);
                }
                else
                {
                    remaining.Add(node);
                }
            }
            return headNodes;
        }

        /// <summary>
        /// Adds a node to the workflow, positioning it to avoid overlaps.
        /// </summary>
        public void AddNode(WorkflowNode node)
        {
            // The node moves right until nothing overlaps it, jumping each time past the first
            // overlapping node plus 10 units. Overlapping a node at X = 30 that is 120 wide moves
            // it to 160, and the test then repeats.
            while (GetIntersectingNode(node) is WorkflowNode intersectingNode)
            {
                node.X = intersectingNode.X + intersectingNode.Width + 10f;
            }

            Add(node);
        }

        /// <summary>
        /// Gets a node that intersects with the given node.
        /// </summary>
        private WorkflowNode GetIntersectingNode(WorkflowNode node)
        {
            foreach (WorkflowNode other in nodes)
            {
                if (other.Intersects(node))
                {
                    return other;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds new data to the workflow repository.
        /// </summary>
        public void AddNewData(IData2 data, Action<string> message)
        {
            // Duplicate ids are reported only in advanced-feature builds or under a debugger. In
            // every case the new item replaces the old entry.
            if (BuildType.advancedPerseusFeatures || Debugger.IsAttached)
            {
                if (dataRepository.ContainsKey(data.Id))
                {
                    message.Invoke("AddNewData: duplicate key in dataRepository");
                }
            }
            // The name is TypeName followed by Id, so a TypeName of Matrix with Id 7 gives
            // Matrix7. GetMatrixData, GetMultiProcessingData and GetVisualizationData look items
            // up by this name.
            data.Name = data.TypeName + data.Id;
            dataRepository[data.Id] = data;
        }

        /// <summary>
        /// Gets a data node by its ID and type.
        /// </summary>
        public DataNode GetDataNode(int uuid, DataType type)
        {
            // A missing node raises an exception whose message names the type and id.
            if (TryGetDataNode(uuid, type, out var dataNode))
            {
                return dataNode;
            }
            throw new Exception($"Data node {type}:{uuid} not found");
        }

        /// <summary>
        /// Tries to get a data node by its ID and type.
        /// </summary>
        public bool TryGetDataNode(int uuid, DataType type, out DataNode dataNode)
        {
            // A linear scan that returns the first data node matching both type and id.
            foreach (WorkflowNode node in nodes)
            {
                if (!(node is DataNode candidate) || candidate.DataType != type)
                {
                    continue;
                }
                if (uuid == candidate.id)
                {
                    dataNode = candidate;
                    return true;
                }
            }
            dataNode = null;
            return false;
        }

        /// <summary>
        /// Checks if data of the specified type exists in the workflow.
        /// </summary>
        public bool HasDataOfType(DataType type)
        {
            // Only data still in the repository counts, so data dropped by CheckDrop or removed
            // from the graph does not.
            foreach (IData2 data in dataRepository.Values)
            {
                if (data.DataType == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a visualization data node by its ID.
        /// </summary>
        private VisualizationDataNode GetVisualizationDataNode(int uuid)
        {
            // Matches by id alone, and throws when no visualization data node has that id.
            foreach (WorkflowNode node in nodes)
            {
                if (node is VisualizationDataNode vn && uuid == vn.id)
                {
                    return vn;
                }
            }
            throw new Exception("Data node does not exist: " + uuid);
        }

        /// <summary>
        /// Gets all selected data nodes of a specific type.
        /// </summary>
        public DataNode[] GetSelectedDataNodes(DataType type)
        {
            List<DataNode> dataNodes = new List<DataNode>();
            foreach (WorkflowNode node in selectedNodes)
            {
                // Keeps only the selected data nodes of the requested type.
                if (!(node is DataNode dataNode) || dataNode.DataType != type)
                {
                    continue;
                }
                dataNodes.Add(dataNode);
            }
            return dataNodes.ToArray();
        }

        /// <summary>
        /// Gets all selected activity nodes.
        /// </summary>
        public ActivityNode[] GetSelectedActivityNodes()
        {
            List<ActivityNode> actNodes = new List<ActivityNode>();
            foreach (WorkflowNode node in selectedNodes)
            {
                if (node is ActivityNode actNode)
                {
                    actNodes.Add(actNode);
                }
            }
            return actNodes.ToArray();
        }

        /// <summary>
        /// Gets all selected data nodes.
        /// </summary>
        public DataNode[] GetSelectedDataNodes()
        {
            List<DataNode> dataNodes = new List<DataNode>();
            foreach (WorkflowNode node in selectedNodes)
            {
                if (node is DataNode dataNode)
                {
                    dataNodes.Add(dataNode);
                }
            }
            return dataNodes.ToArray();
        }

        /// <summary>
        /// Recursively selects all descendants of the given nodes.
        /// </summary>
        private void CompleteSetectionDownstream(ISet<WorkflowNode> selection)
        {
            // When every node is already selected there is nothing to add.
            if (selection.Count == nodes.Count)
            {
                return;
            }
            // Descendants are added to the same set that is being walked.
            foreach (WorkflowNode node in selection)
            {
                SelectChildren(node, selection);
            }
        }

        /// <summary>
        /// Recursively selects all ancestors of the given nodes.
        /// </summary>
        private void CompleteSelectionUpstream(ISet<WorkflowNode> selection)
        {
            if (selection.Count == nodes.Count)
            {
                return;
            }
            foreach (WorkflowNode node in selection)
            {
                SelectParents(node, selection);
            }
        }

        /// <summary>
        /// Recursively selects all children of a parent node.
        /// </summary>
        private static void SelectChildren(WorkflowNode parent, ISet<WorkflowNode> selectedNodes)
        {
            // There is no visited check: a node reachable by several paths is walked once per
            // path, and the set keeps a single copy of it.
            foreach (List<WorkflowEdge> outputs in parent.outputEdges)
            {
                foreach (WorkflowEdge child in outputs)
                {
                    WorkflowNode childNode = child.ToNode;
                    selectedNodes.Add(childNode);
                    SelectChildren(childNode, selectedNodes);
                }
            }
        }

        /// <summary>
        /// Recursively selects all parents of a child node.
        /// </summary>
        private static void SelectParents(WorkflowNode child, ISet<WorkflowNode> selectedNodes)
        {
            // Unfilled input slots are null and are skipped.
            foreach (WorkflowEdge edge in child.inputEdges)
            {
                if (edge == null)
                {
                    continue;
                }
                WorkflowNode parentNode = edge.FromNode;
                selectedNodes.Add(parentNode);
                SelectParents(parentNode, selectedNodes);
            }
        }

        /// <summary>
        /// Checks if all selected nodes have their downstream descendants also selected.
        /// </summary>
        private bool SelectionIsDownstreamComplete()
        {
            // Works by closing a copy downstream and comparing sizes. Selecting only B in A → B →
            // C grows the copy to {B, C}; 2 ≠ 1, so the result is false. An empty or full
            // selection counts as complete.
            if (selectedNodes.Count == nodes.Count || selectedNodes.Count == 0)
            {
                return true;
            }
            ThreadSafeHashSet<WorkflowNode> selectedCopy = new ThreadSafeHashSet<WorkflowNode>();
            foreach (WorkflowNode node in selectedNodes)
            {
                selectedCopy.Add(node);
            }
            CompleteSetectionDownstream(selectedCopy);
            return selectedCopy.Count == selectedNodes.Count;
        }

        /// <summary>
        /// Checks if all selected nodes have their upstream ancestors also selected.
        /// </summary>
        private bool SelectionIsUpstreamComplete()
        {
            // Same test upstream: in A → B → C, selecting only B grows the copy to {A, B}, which
            // gives false.
            if (selectedNodes.Count == nodes.Count || selectedNodes.Count == 0)
            {
                return true;
            }
            ThreadSafeHashSet<WorkflowNode> selectedCopy = new ThreadSafeHashSet<WorkflowNode>();
            foreach (WorkflowNode node in selectedNodes)
            {
                selectedCopy.Add(node);
            }
            CompleteSelectionUpstream(selectedCopy);
            return selectedCopy.Count == selectedNodes.Count;
        }

        /// <summary>
        /// Checks if the top end of selection ends with activity nodes.
        /// </summary>
        private bool SelectionTopEndsWithActivities()
        {
            // Only data nodes are checked, so a selected activity may have unselected parents.
            // Selecting processing P together with its output D passes; selecting D alone fails.
            if (selectedNodes.Count == nodes.Count || selectedNodes.Count == 0)
            {
                return true;
            }

            foreach (WorkflowNode node in selectedNodes)
            {
                if (node is DataNode)
                {
                    foreach (WorkflowEdge edge in node.inputEdges)
                    {
                        if (edge == null)
                        {
                            continue;
                        }
                        WorkflowNode parentNode = edge.FromNode;
                        if (!selectedNodes.Contains(parentNode))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Exports the workflow to an XML file for later use.
        /// Only exports nodes that have been completed.
        /// </summary>
        public void WorkflowExport(string path)
        {
            // Every activity that is not Done is passed to RemoveNode on the exported copy. Data
            // nodes are not filtered here.
            IEnumerable<WorkflowNode> unfinished = nodes.Where(node => node is ActivityNode actNode && actNode.status != ActivityNodeStatus.Done);
            WorkflowData workflowData = new WorkflowData(edges, nodes, Width, Height);
            workflowData.RemoveNode(unfinished.ToArray());
            using FileStream fileStream = new FileStream(path, FileMode.Create);
            // Writes the same WorkflowData type that SetData reads back.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(WorkflowData));
            xmlSerializer.Serialize(fileStream, workflowData);
        }

        /// <summary>
        /// Returns the AltName shared by every listed node's data, or an empty string when the list
        /// is empty or two values differ. Each node's id must be present in dataRepository.
        /// </summary>
        public string GetCommonAltName(IList<DataNode> dns)
        {
            if (dns.Count == 0)
            {
                return "";
            }
            string commonAltName = dataRepository[dns[0].id].AltName;
            for (int i = 1; i < dns.Count; i++)
            {
                if (!string.Equals(dataRepository[dns[i].id].AltName, commonAltName))
                {
                    return "";
                }
            }
            return commonAltName;
        }

        /// <summary>
        /// Same rule as GetCommonAltName, applied to Description.
        /// </summary>
        public string GetCommonDescription(IList<DataNode> dns)
        {
            if (dns.Count == 0)
            {
                return "";
            }
            string commonDescription = dataRepository[dns[0].id].Description;
            for (int i = 1; i < dns.Count; i++)
            {
                if (!string.Equals(dataRepository[dns[i].id].Description, commonDescription))
                {
                    return "";
                }
            }
            return commonDescription;
        }

        public MatrixData GetMatrixData(string selectedMatrixName)
        {
            // Matches on the Name assigned in AddNewData, and returns the first match cast to
            // MatrixData, or null when no item has that name.
            KeyValuePair<int, IData2>[] matrixKvs = dataRepository
                .Where(kv => kv.Value.Name.Equals(selectedMatrixName)).ToArray();
            if (matrixKvs.Any())
            {
                return (MatrixData)matrixKvs.First().Value;
            }
            return null;
        }

        public void SaveSession(string path, Action<string> showMessage)
        {
            // The static counter is copied into the instance first, so the saved model carries it
            // and ReadSession can restore it.
            Serial = serial;
            // The model is written to a temporary file and copied over path only after
            // serialization succeeds, so a failure leaves an existing file at path unchanged.
            string tempFileName = Path.GetTempFileName();
            FileStream fileStream = new FileStream(tempFileName, FileMode.Create);
            BinaryFormatter formatter = BinaryFormatterFactory.Formatter;
            try
            {
                // The version string is written before the model; ReadSession reads it first to
                // tell a version mismatch from other failures.
                string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                formatter.Serialize(fileStream, version);
                formatter.Serialize(fileStream, this);
            }
            catch (SerializationException exc)
            {
                // On a serialization failure the temporary file is deleted. Debug builds rethrow;
                // other builds only report the message and return.
                showMessage.Invoke("Failed to write session.");
                showMessage.Invoke(exc.Message);
                fileStream.Close();
                File.Delete(tempFileName);
                if (BuildType.debug)
                {
                    throw;
                }
                return;
            }
            catch (IOException exc)
            {
                // I/O errors are handled the same way as serialization failures, but only the
                // exception message is shown.
                showMessage.Invoke(exc.Message);
                fileStream.Close();
                File.Delete(tempFileName);
                if (BuildType.debug)
                {
                    throw;
                }
                return;
            }
            finally
            {
                fileStream.Close();
            }
            // Reached only after serialization succeeded; the temporary file then replaces any
            // existing file at path.
            File.Copy(tempFileName, path, overwrite: true);
            File.Delete(tempFileName);
        }

        /// <summary>
        /// Maps each name to every position where it occurs. ["a", "b", "a"] gives a → [0, 2] and b
        /// → [1].
        /// </summary>
        public static Dictionary<string, List<int>> NamesToIndex(IList<string> names)
        {
            Dictionary<string, List<int>> nameToIndex = new Dictionary<string, List<int>>();
            for (int i = 0; i < names.Count; i++)
            {
                if (!nameToIndex.ContainsKey(names[i]))
                {
                    nameToIndex.Add(names[i], new List<int>());
                }
                nameToIndex[names[i]].Add(i);
            }
            return nameToIndex;
        }

        public MatrixData Paste(Action<string> status, Action<int> progress, PerseusPasteMatrixParam par, string text)
        {
            ProcessInfo pi = new ProcessInfo(settings, status, progress, 1);
            // Uses a comma when GuessCsv recognises comma-separated text, otherwise a tab.
            char sep = PerseusConstants.GuessCsv(text) ? ',' : '\t';
            Stream stream = PerseusConstants.ToStream(text);
            Dictionary<string, string[]> mainColumns = new Dictionary<string, string[]>();
            // Reads the column names from the text; the call also fills mainColumns, which is
            // later passed to LoadMatrixData.
            string[] columnNames = PerseusConstants.GetColumnNames(text, mainColumns, sep);
            int[] expressionColumnIndices = par.ExpressionColumnIndices;
            int[] categoryColumnIndices = par.CategoryColumnIndices;
            int[] numericalColumnIndices = par.NumericalColumnIndices;
            int[] textColumnIndices = par.TextColumnIndices;
            int[] multiNumericalColumnIndices = par.MultiNumericalColumnIndices;
            List<Tuple<Relation[], int[], bool>> filters = new List<Tuple<Relation[], int[], bool>>();
            // Main filters apply to expression columns and numerical filters to numerical columns.
            // Any filter error returns null before a node is added.
            foreach (Parameters param in par.MainFilterParameters)
            {
                PerseusUtils.AddFilter(filters, param, expressionColumnIndices, out var filterError);
                if (filterError != null)
                {
                    return null;
                }
            }
            foreach (Parameters param in par.NumericalFilterParameters)
            {
                PerseusUtils.AddFilter(filters, param, numericalColumnIndices, out var filterError);
                if (filterError != null)
                {
                    return null;
                }
            }
            // The row count is computed with the same filters and separator that the loader then
            // uses.
            int rowCount = PerseusConstants.GetRowCount(text, expressionColumnIndices, filters, sep);
            MatrixData data = new MatrixData();
            StreamReader mainStreamReader = new StreamReader(stream);
            // Fills data from the pasted text, naming the source Clipboard.
            PerseusUtils.LoadMatrixData(mainColumns, expressionColumnIndices, categoryColumnIndices, numericalColumnIndices, textColumnIndices, multiNumericalColumnIndices, pi, columnNames, data, mainStreamReader, null, rowCount, "Clipboard", sep, delayedCommit: true, filters);
            mainStreamReader.Close();
            // The load node is marked Done at once because its data is already loaded. A data node
            // is then placed below it and connected from output slot 0 to input slot 0.
            LoadNode loadNode = data.CreateLoadNode(0);
            loadNode.parameters = new Parameters();
            loadNode.X = 30f;
            loadNode.Y = 30f;
            loadNode.Name = "From clipboard";
            AddNode(loadNode);
            loadNode.EnsureOutput(0);
            loadNode.processInfo = pi;
            loadNode.status = ActivityNodeStatus.Done;
            DataNode dataNode = data.CreateDataNode();
            dataNode.X = loadNode.X;
            dataNode.Y = loadNode.Y + loadNode.Height + 19f;
            WorkflowEdge edge = data.CreateWorkflowEdge();
            loadNode.AddEdgeToOutput(edge, 0);
            edge.FromNode = loadNode;
            edge.FromOutputIndex = 0;
            edge.ToNode = dataNode;
            edge.ToInputIndex = 0;
            dataNode.SetEdgeToInput(edge, 0);
            dataNode.EnsureOutput(0);
            AddNode(dataNode);
            Add(edge);
            return data;
        }

        public InternalData[] GetMultiProcessingData(IList<string> names, DataType type)
        {
            // The result lines up with names: a slot stays null when no data of the given type has
            // that name, and a repeated name fills every slot where it appears.
            Dictionary<string, List<int>> nameToIndex = NamesToIndex(names);
            InternalData[] dataIns = new InternalData[names.Count];
            foreach (IData2 data in dataRepository.Values)
            {
                // Every repository item is cast to InternalData.
                InternalData dataIn = (InternalData)data;
                if (dataIn.DataType != type)
                {
                    continue;
                }
                if (nameToIndex.ContainsKey(dataIn.Name))
                {
                    foreach (int i in nameToIndex[dataIn.Name])
                    {
                        dataIns[i] = dataIn;
                    }
                }
            }
            return dataIns;
        }

        public InternalData[] GetVisualizationData(IList<string> names)
        {
            // Same lookup as GetMultiProcessingData, but without filtering by data type.
            Dictionary<string, List<int>> nameToIndex = NamesToIndex(names);
            InternalData[] dataIns = new InternalData[names.Count];
            foreach (IData2 data in dataRepository.Values)
            {
                InternalData dataIn = (InternalData)data;
                if (nameToIndex.ContainsKey(dataIn.Name))
                {
                    foreach (int i in nameToIndex[dataIn.Name])
                    {
                        dataIns[i] = dataIn;
                    }
                }
            }
            return dataIns;
        }

        public static PerseusWorkflowModel ReadSession(string path, Action<string> showMessage)
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // When the file begins with a version, the model must follow it. If the model
                // cannot be read, the message mentions a version mismatch only when the stored
                // version differs from the running assembly's.
                if (PerseusConstants.TryDeserializeVersion(fileStream, out var version))
                {
                    if (PerseusConstants.TryDeserializeSessionInfo(fileStream, out PerseusWorkflowModel wm))
                    {
                        // The static counter is raised so that it never falls below the loaded
                        // model's Serial, and cleanups are bound to the loaded model.
                        serial = Math.Max(serial, wm.Serial);
                        wm.RestoreCleanups();
                        return wm;
                    }
                    string actualVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    showMessage((!version.Equals(actualVersion)) ? ("Failed to read session potentially due to version mismatch:\n" + version + " Saved\n" + actualVersion + " Current") : "Failed to read session.");
                    return null;
                }
            }
            // When no version can be read, the file is opened again and read as a model from the
            // start.
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                if (PerseusConstants.TryDeserializeSessionInfo(fileStream, out PerseusWorkflowModel wm))
                {
                    serial = Math.Max(serial, wm.Serial);
                    wm.RestoreCleanups();
                    return wm;
                }
                // Both attempts failed, so the caller receives null.
                showMessage("Failed to read session!");
                return null;
            }
        }
    }
}
