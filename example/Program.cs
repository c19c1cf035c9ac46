// Does the host's part: sets the Revit application and document and a Dynamo workspace, then
// calls each node of DynamoSELLEVEL once and prints what comes back.
using Autodesk.DesignScript.Geometry;
using Autodesk.Revit.DB;
using CivilConnection;
using Dynamo.Applications;
using Dynamo.Applications.Models;
using Dynamo.Graph.Annotations;
using Dynamo.Graph.Nodes;
using Dynamo.Graph.Workspaces;
using DynamoSELLEVEL;
using Revit.Elements;
using RevitServices.Persistence;
using Point = Autodesk.DesignScript.Geometry.Point;

// DesignLogFilename creates its folder beside the document, so the document sits in a fresh
// temporary folder.
string folder = Directory.CreateTempSubdirectory("DynamoSELLEVEL_example").FullName;
DocumentManager.Instance.CurrentUIApplication = new Autodesk.Revit.UI.UIApplication
{
    Application = new Autodesk.Revit.ApplicationServices.Application { Username = "jdoe" }
};
// DesignLogFilename needs a saved path; an empty one throws InvalidOperationException.
DocumentManager.Instance.CurrentDBDocument = new Document { PathName = Path.Combine(folder, "Bridge.rvt") };

// The title must match the one passed to the DesignLog nodes exactly, case included.
var group = new AnnotationModel { AnnotationText = "Classification" };
group.Nodes.Add(new InputNode("Pile.Type", "Bored"));
group.Nodes.Add(new InputNode("Pile.Diameter", 1.2));
group.Nodes.Add(new InputNode("Pile.Raked", false));
var workspace = new WorkspaceModel { FileName = Path.Combine(folder, "Piles.dyn") };
workspace.Annotations.Add(group);
DynamoRevit.RevitDynamoModel = new RevitDynamoModel { CurrentWorkspace = workspace };

string guid = DesignLog.GenerateGuid();
Console.WriteLine($"GenerateGuid: {guid}");
string report = DesignLog.DesignLogFilename(guid);
Console.WriteLine($"DesignLogFilename: {report} (folder exists: {Directory.Exists(Path.GetDirectoryName(report))})");
Console.WriteLine($"ScriptParameters: {string.Join(", ", DesignLog.ScriptParameters("Classification"))}");
var names = DesignLog.ClassificationParameters("Classification");
Console.WriteLine($"ClassificationParameters: {string.Join(", ", names)}");

string[] c3d = { "SELLEVEL.PM.C3DDocument.Name", "SELLEVEL.PM.Alignment.Name" };
// The third element lacks Pile.Raked and the drawing-name parameter; the writes skip what is
// missing and still set the rest.
var elements = new List<AdaptiveComponent>
{
    new AdaptiveComponent(names.Concat(c3d).ToArray()),
    new AdaptiveComponent(names.Concat(c3d).ToArray()),
    new AdaptiveComponent(names.Where(n => n != "Pile.Raked").Append(c3d[1]).ToArray()),
};
// names ends with Dynamo.GUID and Dynamo.Script, so the elements carry those parameters too.
Print("WriteClassificationParameters", DesignLog.WriteClassificationParameters("Classification", guid, elements), names);
Print("WriteC3DClassificationParameters", DesignLog.WriteC3DClassificationParameters("Bridge-C3D.dwg", "Alignment A", elements), c3d);

// X axis turned by angle degrees in plan, Y axis 90 degrees further: at 90, X is (0, 1, 0) and Y
// is (-1, 0, 0).
CoordinateSystem Frame(double x, double y, double z, double angle)
{
    Point o = Point.ByCoordinates(x, y, z);
    double r = angle * Math.PI / 180;
    Point a = Point.ByCoordinates(x + Math.Cos(r), y + Math.Sin(r), z);
    Point b = Point.ByCoordinates(x - Math.Sin(r), y + Math.Cos(r), z);
    return CoordinateSystem.ByOriginVectors(o, Vector.ByTwoPoints(o, a), Vector.ByTwoPoints(o, b));
}
string P(Point p) => $"({p.X:0.###}, {p.Y:0.###}, {p.Z:0.###})";

// First and Last follow this transform: (0, 0, 10) shows as (1000, 2000, 60), its XY point as
// (1000, 2000, 50). ChordCS does not.
DocumentManager.Instance.CurrentDBDocument.TotalTransform =
    new Transform(new XYZ(1000, 2000, 50), new XYZ(1, 0, 0), new XYZ(0, 1, 0));
var points = new List<FeatureLinePoint>
{
    new FeatureLinePoint(0, 0, 10, 0, "ETW", Frame(0, 0, 10, 0)),
    new FeatureLinePoint(10, 0, 11, 10, "ETW", Frame(10, 0, 11, 90)),
    new FeatureLinePoint(10, 10, 12, 20, "ETW", Frame(10, 10, 12, 45)),
};
foreach (PointPair p in PointPair.ByFeaturelinePoints(points))
    Console.WriteLine($"PointPair: {P(p.First)} -> {P(p.Last)}, XY {P(p.FirstXY)} -> {P(p.LastXY)}, stations {p.FirstStation}-{p.LastStation}, " +
        $"codes {p.FirstCode}/{p.LastCode}/{p.Code}, chord {p.ChordDistanceXY:0.###}, angles {p.FirstPointAngle}/{p.LastPointAngle}, " +
        $"chord origin {P((Point)Point.ByCoordinates(0, 0, 0).Transform(p.ChordCS))}");

var positions = new List<FeaturelinePoint>
{
    new FeaturelinePoint(Point.ByCoordinates(0, 0, 5), Frame(0, 0, 5, 30)),
    new FeaturelinePoint(Point.ByCoordinates(3, 4, 6), Frame(3, 4, 6, 0)),
};
foreach (PointPairInfo p in PointsOrganization.ByFeaturelinePoints(positions))
    Console.WriteLine($"PointPairInfo: {P(p.First)} -> {P(p.Last)}, XY {P(p.FirstXY)} -> {P(p.LastXY)}, " +
        $"chord {p.ChordDistanceXY:0.###}, angles {p.FirstPointAngle}/{p.LastPointAngle}");

static void Print(string node, List<AdaptiveComponent> written, IEnumerable<string> names)
{
    Console.WriteLine($"{node}: {written.Count} elements");
    foreach (AdaptiveComponent e in written)
        Console.WriteLine("  " + string.Join(", ", names.Select(n => $"{n}={Read(e, n)}")));
}

// The stub element throws KeyNotFoundException for a name its family does not define.
static object Read(Element e, string name)
{
    try { return e.GetParameterValueByName(name); }
    catch (KeyNotFoundException) { return "(no such parameter)"; }
}
