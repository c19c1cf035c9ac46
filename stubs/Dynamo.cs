// Stand-in for Dynamo, the host program that loads this library: a plain graph model that the
// host (here the example program) fills in and hands over through DynamoRevit. Nothing runs a graph.
using System.Collections.Generic;
using Dynamo.Applications.Models;
using Dynamo.Graph.Annotations;
using Dynamo.Graph.Workspaces;

namespace Dynamo.Graph
{
    public class ModelBase { }
}

namespace Dynamo.Graph.Nodes
{
    public class NodeModel : ModelBase
    {
        public string Name { get; set; }
        public bool IsInputNode { get; set; }
    }

    /// <summary>A string, number or boolean input node and the value it carries.</summary>
    public class InputNode : NodeModel
    {
        public InputNode(string name, object value) { Name = name; Value = value; IsInputNode = true; }
        public object Value { get; set; }
    }
}

namespace Dynamo.Graph.Annotations
{
    /// <summary>A group of nodes under a title.</summary>
    public class AnnotationModel : ModelBase
    {
        public string AnnotationText { get; set; }
        public List<ModelBase> Nodes { get; } = new List<ModelBase>();
    }
}

namespace Dynamo.Graph.Workspaces
{
    public class WorkspaceModel
    {
        public string FileName { get; set; }
        public List<AnnotationModel> Annotations { get; } = new List<AnnotationModel>();
    }
}

namespace Dynamo.Models
{
    public class DynamoModel
    {
        public WorkspaceModel CurrentWorkspace { get; set; }
    }
}

namespace Dynamo.Applications.Models
{
    public class RevitDynamoModel : Dynamo.Models.DynamoModel { }
}

namespace Dynamo.Applications
{
    public static class DynamoRevit
    {
        /// <summary>Set by the host when it starts.</summary>
        public static RevitDynamoModel RevitDynamoModel { get; set; }
    }
}
