/*
 * Orders a workflow graph by removing edges: start from nodes with no input edges, take one at a
 * time, mark its outgoing edges removed, and queue each target whose incoming edges are all
 * removed. Any edge left over means a cycle and raises ArgumentException. ComputationUnits walks
 * the activity nodes in that order, pairing each with its input and output data nodes. Because it
 * is an iterator, sorting and any cycle exception happen only when enumeration starts.
 */
using BaseLibS.Graph.Network;
using System.Linq;
using System.Collections.Generic;

namespace PerseusLibS.Workflow
{
	public static class IWorkflowExtensions
	{
		public static IEnumerable<(DataNode[], ActivityNode,  DataNode[])> ComputationUnits(this IWorkflow workflow)
		{
			var activities = TopologicalSorting(workflow).OfType<ActivityNode>();
			foreach(var activity in activities)
			{
				// Cast expects every neighbour of an activity to be a DataNode; anything else
				// throws InvalidCastException during enumeration.
				DataNode[] inputs = activity.inputEdges
					.Select(edge => edge.FromNode)
					.Cast<DataNode>()
					.ToArray();
				// Outputs are flattened in slot order, so slot 0's nodes come first.
				DataNode[] outputs = activity.outputEdges
					.SelectMany(edges => edges.Select(edge => edge.ToNode))
					.Cast<DataNode>()
					.ToArray();
				yield return (inputs, activity, outputs);
			}
		}
		public static IEnumerable<WorkflowNode> TopologicalSorting(this IWorkflow workflow)
		{
			var removedEdges = new HashSet<WorkflowEdge>();
			var sorted = new List<WorkflowNode>();
			// A stack makes newly freed nodes come out first, giving one valid order among
			// possibly several.
			var roots = new Stack<WorkflowNode>
				(from n in workflow
				 where n.inputEdges.Count == 0
				 select n);
			while (roots.Any())
			{
				var u = roots.Pop();
				sorted.Add(u);
				while (u.OutEdges().Any(e => !removedEdges.Contains(e)))
				{
					var e = u.OutEdges().First(edge => !removedEdges.Contains(edge));
					removedEdges.Add(e);
					var v = e.ToNode;
					if (v.InEdges().All(edge => removedEdges.Contains(edge)))
					{
						roots.Push(v);
					}
				}
			}
			// Only edges on a cycle can stay unremoved, because their targets never reach zero
			// remaining inputs.
			if (workflow.Edges.Any(e => !removedEdges.Contains(e)))
			{
				throw new System.ArgumentException("Graph cannot be sorted (contains at least one cycle)");
			}
			return sorted;
		}
	}
}
