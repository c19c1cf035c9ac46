using Autodesk.Revit.DB;
using Dynamo.Applications;
using Dynamo.Applications.Models;
using Dynamo.Graph.Annotations;
using Dynamo.Graph.Nodes;
using Dynamo.Graph.Workspaces;
using DynamoSELLEVEL;
using Revit.Elements;
using RevitServices.Persistence;
using Xunit;

// DocumentManager.Instance and DynamoRevit.RevitDynamoModel are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DesignLogTests
{
    static readonly string[] Inputs = { "Pile.Type", "Pile.Diameter" };
    /// <summary>
    /// xUnit makes a new instance per test, so each test writes into its own temporary folder.
    /// </summary>
    readonly string _folder = Directory.CreateTempSubdirectory("DynamoSELLEVEL_tests").FullName;
    readonly WorkspaceModel _workspace;

    public DesignLogTests()
    {
        DocumentManager.Instance.CurrentUIApplication = new Autodesk.Revit.UI.UIApplication
        {
            Application = new Autodesk.Revit.ApplicationServices.Application { Username = "jdoe" }
        };
        DocumentManager.Instance.CurrentDBDocument = new Document { PathName = Path.Combine(_folder, "Bridge.rvt") };
        _workspace = new WorkspaceModel { FileName = Path.Combine(_folder, "Piles.dyn") };
        // The Watch node is not an input node and must be skipped; the inputs keep their order
        // around it.
        AddGroup("Class", new InputNode(Inputs[0], "Bored"), new NodeModel { Name = "Watch" }, new InputNode(Inputs[1], 1.2));
        DynamoRevit.RevitDynamoModel = new RevitDynamoModel { CurrentWorkspace = _workspace };
    }

    void AddGroup(string title, params NodeModel[] nodes)
    {
        var group = new AnnotationModel { AnnotationText = title };
        group.Nodes.AddRange(nodes);
        _workspace.Annotations.Add(group);
    }

    static AdaptiveComponent Element(params string[] names) => new AdaptiveComponent(names);

    [Fact]
    public void GenerateGuidGivesANewGuidEachCall()
    {
        string guid = DesignLog.GenerateGuid();
        Assert.True(Guid.TryParse(guid, out _));
        Assert.NotEqual(guid, DesignLog.GenerateGuid());
    }

    [Fact]
    public void DesignLogFilenameNamesTheReportInsideANewScriptReportsFolder()
    {
        string file = DesignLog.DesignLogFilename("g-1");

        string folder = Path.Combine(_folder, "Script Reports");
        // Report name: script file name, document name, user name, today's date and the guid,
        // inside Script Reports beside the document.
        Assert.Equal(Path.Combine(folder, $"Piles_Bridge_jdoe_{DateTime.Now:yyyyMMdd}_g-1.json"), file);
        Assert.True(Directory.Exists(folder));

        // An unsaved document has no path, so there is no folder to put the report beside.
        DocumentManager.Instance.CurrentDBDocument.PathName = "";
        Assert.Throws<InvalidOperationException>(() => DesignLog.DesignLogFilename("g-1"));
    }

    [Fact]
    public void ScriptParametersListTheGroupsInputNodesOnly()
    {
        Assert.Equal(Inputs, DesignLog.ScriptParameters("Class"));
    }

    [Fact]
    public void ClassificationParametersAddTheGuidAndScriptNames()
    {
        Assert.Equal(Inputs.Append("Dynamo.GUID").Append("Dynamo.Script"), DesignLog.ClassificationParameters("Class"));
    }

    [Fact]
    public void GroupTitleMustMatchExactlyAndEveryGroupOfThatTitleCounts()
    {
        Assert.Empty(DesignLog.ScriptParameters("class"));
        // No group is titled CLASS, yet the two fixed names still come back.
        Assert.Equal(new[] { "Dynamo.GUID", "Dynamo.Script" }, DesignLog.ClassificationParameters("CLASS"));

        // A second group with the same title adds its inputs after the first group's.
        AddGroup("Class", new InputNode("Pile.Length", 20.0));
        Assert.Equal(Inputs.Append("Pile.Length"), DesignLog.ScriptParameters("Class"));
    }

    [Fact]
    public void WriteClassificationParametersWritesEveryNameAndReturnsOneEntryPerElement()
    {
        string[] all = Inputs.Append("Dynamo.GUID").Append("Dynamo.Script").ToArray();
        var elements = new List<AdaptiveComponent> { Element(all), Element(all) };

        var written = DesignLog.WriteClassificationParameters("Class", "g-1", elements);

        // The same elements come back, in the order given.
        Assert.Equal(elements, written);
        Assert.Equal("Bored", elements[1].GetParameterValueByName("Pile.Type"));
        // The number is written as text.
        Assert.Equal("1.2", elements[1].GetParameterValueByName("Pile.Diameter"));
        Assert.Equal("g-1", elements[1].GetParameterValueByName("Dynamo.GUID"));
        // Dynamo.Script is the workspace file name without its extension.
        Assert.Equal("Piles", elements[1].GetParameterValueByName("Dynamo.Script"));
    }

    [Fact]
    public void WriteC3DClassificationParametersWritesDrawingAndAlignment()
    {
        var element = Element("SELLEVEL.PM.C3DDocument.Name", "SELLEVEL.PM.Alignment.Name");

        var written = DesignLog.WriteC3DClassificationParameters("Bridge.dwg", "Alignment A", new List<AdaptiveComponent> { element });

        Assert.Equal(new[] { element }, written);
        Assert.Equal("Bridge.dwg", element.GetParameterValueByName("SELLEVEL.PM.C3DDocument.Name"));
        Assert.Equal("Alignment A", element.GetParameterValueByName("SELLEVEL.PM.Alignment.Name"));
    }

    [Fact]
    public void AMissingParameterDoesNotStopTheOthers()
    {
        // Lacks Pile.Type, Dynamo.GUID and the drawing-name parameter; both writes must skip those
        // without throwing.
        var element = Element("Pile.Diameter", "Dynamo.Script", "SELLEVEL.PM.Alignment.Name");

        var written = DesignLog.WriteClassificationParameters("Class", "g-1", new List<AdaptiveComponent> { element });
        DesignLog.WriteC3DClassificationParameters("Bridge.dwg", "Alignment A", new List<AdaptiveComponent> { element });

        Assert.Equal(new[] { element }, written);
        Assert.Equal("1.2", element.GetParameterValueByName("Pile.Diameter"));
        Assert.Equal("Piles", element.GetParameterValueByName("Dynamo.Script"));
        Assert.Equal("Alignment A", element.GetParameterValueByName("SELLEVEL.PM.Alignment.Name"));
    }

    [Fact]
    public void NoElementsGiveAnEmptyList()
    {
        Assert.Empty(DesignLog.WriteClassificationParameters("Class", "g-1", new List<AdaptiveComponent>()));
        Assert.Empty(DesignLog.WriteC3DClassificationParameters("Bridge.dwg", "Alignment A", new List<AdaptiveComponent>()));
    }
}
