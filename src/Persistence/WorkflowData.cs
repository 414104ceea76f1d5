using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using BaseLibS.Drawing;
using PerseusApi.Generic;
using PerseusLibS.Workflow;
using Utils.Serialization;

namespace PerseusLibS.Persistence
{
    /// <summary>
    /// A workflow's nodes and edges with the size of its drawing area, as exported to and imported
    /// from an XML file. Because a workflow enumerates its nodes, XmlSerializer would take it for a
    /// collection, so it writes its own XML: one Node element per node (type, name, position,
    /// data type, colours, output count and the node's own state such as status, ids and
    /// supplementary table count) and one Edge element per edge (node indices, output and input
    /// index, data type). Parameters and data are not written.
    /// </summary>
    public class WorkflowData : IWorkflow, IXmlSerializable
    {
        /// <summary>
        /// Fields (or auto-properties) of the node types written when a node has them.
        /// </summary>
        private static readonly string[] nodeMembers =
            {"status", "id", "altName", "description", "nSupplTables", "DataInId", "MatrixInId", "dataInIds"};

        private readonly List<WorkflowNode> nodes = new List<WorkflowNode>();
        private readonly List<WorkflowEdge> edges = new List<WorkflowEdge>();
        public float width;
        public float height;

        /// <summary>
        /// For XmlSerializer.
        /// </summary>
        public WorkflowData()
        {
        }

        /// <summary>
        /// The nodes and edges given to the constructor, each to its copy.
        /// </summary>
        private readonly Dictionary<object, object> copies = new Dictionary<object, object>();

        /// <summary>
        /// Holds copies of the given nodes and edges, linked among themselves, so that removing some
        /// leaves the workflow they came from unchanged.
        /// </summary>
        public WorkflowData(IEnumerable<WorkflowEdge> edges, IEnumerable<WorkflowNode> nodes, float width, float height)
        {
            object[] originals = edges.Cast<object>().Concat(nodes).ToArray();
            BinaryFormatter formatter = BinaryFormatterFactory.Formatter;
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, originals);
            stream.Position = 0;
            object[] copy = (object[])formatter.Deserialize(stream);
            for (int i = 0; i < copy.Length; i++)
            {
                copies[originals[i]] = copy[i];
            }
            this.edges.AddRange(copy.OfType<WorkflowEdge>());
            this.nodes.AddRange(copy.OfType<WorkflowNode>());
            this.width = width;
            this.height = height;
        }

        public IEnumerable<WorkflowEdge> Edges => edges;

        public IEnumerable<WorkflowNode> Nodes => nodes;

        /// <summary>
        /// Removes the nodes (given ones or their copies) together with their edges, which are
        /// unlinked from the neighbouring nodes too. False when a node was not part of the workflow.
        /// </summary>
        public bool RemoveNode(params WorkflowNode[] node)
        {
            bool all = true;
            foreach (WorkflowNode n in node.Select(CopyOf))
            {
                RemoveEdge(n.InEdges().Concat(n.OutEdges()).ToArray());
                all &= nodes.Remove(n);
            }
            return all;
        }

        /// <summary>
        /// Removes the edges (given ones or their copies) and unlinks each from the output of its
        /// source and the inputs of its target, so that a node left without inputs counts as a start.
        /// False when an edge was not part of the workflow.
        /// </summary>
        public bool RemoveEdge(params WorkflowEdge[] edge)
        {
            bool all = true;
            foreach (WorkflowEdge e in edge.Select(CopyOf))
            {
                e.FromNode.outputEdges[e.FromOutputIndex].Remove(e);
                e.ToNode.inputEdges.Remove(e);
                all &= edges.Remove(e);
            }
            return all;
        }

        private T CopyOf<T>(T x)
        {
            return copies.TryGetValue(x, out object copy) ? (T)copy : x;
        }

        public IEnumerator<WorkflowNode> GetEnumerator()
        {
            return nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Edges whose ends are not both among the nodes are left out.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("width", Format(width));
            writer.WriteAttributeString("height", Format(height));
            foreach (WorkflowNode node in nodes)
            {
                writer.WriteStartElement("Node");
                writer.WriteAttributeString("Type", node.GetType().FullName);
                if (node.Name != null)
                {
                    writer.WriteAttributeString("Name", node.Name);
                }
                writer.WriteAttributeString("X", Format(node.X));
                writer.WriteAttributeString("Y", Format(node.Y));
                writer.WriteAttributeString("DataType", Format(node.DataType));
                writer.WriteAttributeString("FillColor", Format(node.FillColor.ToArgb()));
                writer.WriteAttributeString("LineColor", Format(node.LineColor.ToArgb()));
                writer.WriteAttributeString("Outputs", Format(node.outputEdges.Count));
                foreach (string name in nodeMembers)
                {
                    object value = FindField(node.GetType(), name)?.GetValue(node);
                    if (value != null)
                    {
                        writer.WriteAttributeString(name, Format(value));
                    }
                }
                writer.WriteEndElement();
            }
            foreach (WorkflowEdge edge in edges)
            {
                int from = nodes.IndexOf(edge.FromNode);
                int to = nodes.IndexOf(edge.ToNode);
                if (from < 0 || to < 0)
                {
                    continue;
                }
                writer.WriteStartElement("Edge");
                writer.WriteAttributeString("From", Format(from));
                writer.WriteAttributeString("To", Format(to));
                writer.WriteAttributeString("FromOutputIndex", Format(edge.FromOutputIndex));
                writer.WriteAttributeString("ToInputIndex", Format(edge.ToInputIndex));
                writer.WriteAttributeString("DataType", Format(edge.DataType));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Rebuilds the nodes, then links each edge into its nodes. Nodes are made through their
        /// parameterless constructor where the type has one.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            nodes.Clear();
            edges.Clear();
            width = (float)Parse(reader.GetAttribute("width"), typeof(float));
            height = (float)Parse(reader.GetAttribute("height"), typeof(float));
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
            {
                return;
            }
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                if (reader.LocalName == "Node")
                {
                    nodes.Add(ReadNode(reader));
                }
                else if (reader.LocalName == "Edge")
                {
                    WorkflowEdge edge = new WorkflowEdge
                    {
                        FromNode = nodes[(int)Parse(reader.GetAttribute("From"), typeof(int))],
                        ToNode = nodes[(int)Parse(reader.GetAttribute("To"), typeof(int))],
                        FromOutputIndex = (int)Parse(reader.GetAttribute("FromOutputIndex"), typeof(int)),
                        ToInputIndex = (int)Parse(reader.GetAttribute("ToInputIndex"), typeof(int)),
                        DataType = (DataType)Parse(reader.GetAttribute("DataType"), typeof(DataType))
                    };
                    edge.FromNode.AddEdgeToOutput(edge, edge.FromOutputIndex);
                    edge.ToNode.SetEdgeToInput(edge, edge.ToInputIndex);
                    edges.Add(edge);
                }
                reader.Skip();
            }
            reader.ReadEndElement();
        }

        private static WorkflowNode ReadNode(XmlReader reader)
        {
            Type type = typeof(WorkflowNode).Assembly.GetType(reader.GetAttribute("Type"), true);
            bool hasDefaultCtor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                      null, Type.EmptyTypes, null) != null;
            WorkflowNode node = hasDefaultCtor
                ? (WorkflowNode)Activator.CreateInstance(type, true)
                : (WorkflowNode)FormatterServices.GetUninitializedObject(type);
            // Without a constructor run the edge lists are still missing.
            node.inputEdges = node.inputEdges ?? new List<WorkflowEdge>();
            node.outputEdges = node.outputEdges ?? new List<List<WorkflowEdge>>();
            node.Name = reader.GetAttribute("Name");
            node.X = (float)Parse(reader.GetAttribute("X"), typeof(float));
            node.Y = (float)Parse(reader.GetAttribute("Y"), typeof(float));
            node.DataType = (DataType)Parse(reader.GetAttribute("DataType"), typeof(DataType));
            node.FillColor = Color2.FromArgb((int)Parse(reader.GetAttribute("FillColor"), typeof(int)));
            node.LineColor = Color2.FromArgb((int)Parse(reader.GetAttribute("LineColor"), typeof(int)));
            int outputs = (int)Parse(reader.GetAttribute("Outputs"), typeof(int));
            if (outputs > 0)
            {
                node.EnsureOutput(outputs - 1);
            }
            foreach (string name in nodeMembers)
            {
                string value = reader.GetAttribute(name);
                FieldInfo field = FindField(type, name);
                if (value != null && field != null)
                {
                    field.SetValue(node, Parse(value, field.FieldType));
                }
            }
            return node;
        }

        /// <summary>
        /// The field of that name, or the backing field of the auto-property of that name, in the
        /// type or its bases; null when there is none.
        /// </summary>
        private static FieldInfo FindField(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                       BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, flags) ?? t.GetField("<" + name + ">k__BackingField", flags);
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        /// <summary>
        /// Culture-independent text; an int array becomes its values separated by spaces.
        /// </summary>
        private static string Format(object value)
        {
            if (value is int[] ints)
            {
                return string.Join(" ", ints.Select(i => i.ToString(CultureInfo.InvariantCulture)));
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object Parse(string s, Type type)
        {
            if (type == typeof(int[]))
            {
                return s.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => int.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, s);
            }
            return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }
    }
}
