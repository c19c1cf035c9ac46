using Autodesk.DesignScript.Geometry;
using Autodesk.Revit.DB;
using CivilConnection;
using DynamoSELLEVEL;
using RevitServices.Persistence;
using Xunit;
using Point = Autodesk.DesignScript.Geometry.Point;

public class PointPairTests
{
    public PointPairTests()
    {
        // No total transform, so points stay as given; the last test sets its own.
        DocumentManager.Instance.CurrentDBDocument = new Document();
    }

    /// <summary>A frame at (x, y, z) whose X axis is turned by angle degrees in plan.</summary>
    static CoordinateSystem Frame(double x, double y, double z, double angle)
    {
        Point o = Point.ByCoordinates(x, y, z);
        double r = angle * Math.PI / 180;
        Point a = Point.ByCoordinates(x + Math.Cos(r), y + Math.Sin(r), z);
        Point b = Point.ByCoordinates(x - Math.Sin(r), y + Math.Cos(r), z);
        return CoordinateSystem.ByOriginVectors(o, Vector.ByTwoPoints(o, a), Vector.ByTwoPoints(o, b));
    }

    static FeatureLinePoint FlPoint(double x, double y, double z, double station = 0, double angle = 0) =>
        new FeatureLinePoint(x, y, z, station, "ETW" + station, Frame(x, y, z, angle));

    static FeaturelinePoint FlPosition(double x, double y, double z, double angle = 0) =>
        new FeaturelinePoint(Point.ByCoordinates(x, y, z), Frame(x, y, z, angle));

    static void AssertAt(double x, double y, double z, Point p)
    {
        Assert.Equal(x, p.X, 9);
        Assert.Equal(y, p.Y, 9);
        Assert.Equal(z, p.Z, 9);
    }

    /// <summary>Where the chord system puts the point (x, y, 0) given in its own coordinates.</summary>
    static Point InChord(CoordinateSystem cs, double x, double y) => (Point)Point.ByCoordinates(x, y, 0).Transform(cs);

    [Fact]
    public void PointPairPairsNeighbouringPoints()
    {
        var points = new List<FeatureLinePoint>
        {
            FlPoint(0, 0, 10, 0.123456789), FlPoint(10, 0, 12, 10, angle: 90), FlPoint(10, 10, 13, 20, angle: 45),
        };

        var pairs = PointPair.ByFeaturelinePoints(points);

        Assert.Equal(2, pairs.Count);
        PointPair p = pairs[0];
        AssertAt(0, 0, 10, p.First);
        AssertAt(10, 0, 12, p.Last);
        AssertAt(0, 0, 0, p.FirstXY);
        AssertAt(10, 0, 0, p.LastXY);
        Assert.Equal(0.1235, p.FirstStation);
        Assert.Equal(10, p.LastStation);
        // Code is the first point's code.
        Assert.Equal(("ETW0.123456789", "ETW10", "ETW0.123456789"), (p.FirstCode, p.LastCode, p.Code));
        Assert.Equal(10, p.ChordDistanceXY, 9);
        // Each angle lies between a point's frame X axis and the chord in plan.
        Assert.Equal((0, 90), (p.FirstPointAngle, p.LastPointAngle));
        Assert.Same(points[0].CoordinateSystem, p.FirstCS);
        Assert.Same(points[1].CoordinateSystem, p.LastCS);
        AssertAt(0, 0, 0, InChord(p.ChordCS, 0, 0));
        // The chord's Y axis is the plan direction 90 degrees left of travel.
        AssertAt(0, 1, 0, InChord(p.ChordCS, 0, 1));
        AssertAt(10, 0, 12, pairs[1].First);
        Assert.Equal((0, 45), (pairs[1].FirstPointAngle, pairs[1].LastPointAngle));
    }

    [Fact]
    public void PointsOrganizationPairsNeighbouringPoints()
    {
        var points = new List<FeaturelinePoint> { FlPosition(0, 0, 5, 30), FlPosition(3, 4, 9), FlPosition(3, 0, 1) };

        var pairs = PointsOrganization.ByFeaturelinePoints(points);

        Assert.Equal(2, pairs.Count);
        PointPairInfo p = pairs[0];
        AssertAt(0, 0, 5, p.First);
        AssertAt(3, 4, 9, p.Last);
        AssertAt(0, 0, 0, p.FirstXY);
        AssertAt(3, 4, 0, p.LastXY);
        Assert.Equal(5, p.ChordDistanceXY, 9);
        // The chord runs at 53.1301 degrees from X; the first frame is turned 30, leaving 23.1301.
        Assert.Equal((23.1301, 53.1301), (p.FirstPointAngle, p.LastPointAngle));
        Assert.Same(points[0].CoordinateSystem, p.FirstCS);
        Assert.Same(points[1].CoordinateSystem, p.LastCS);
        // The chord's X axis is the unit plan direction, (3, 4) / 5.
        AssertAt(0.6, 0.8, 0, InChord(p.ChordCS, 1, 0));
        AssertAt(3, 0, 0, pairs[1].LastXY);
    }

    [Fact]
    public void FewerThanTwoPointsGiveNoPairs()
    {
        Assert.Empty(PointPair.ByFeaturelinePoints(new List<FeatureLinePoint>()));
        Assert.Empty(PointPair.ByFeaturelinePoints(new List<FeatureLinePoint> { FlPoint(1, 2, 3) }));
        Assert.Empty(PointsOrganization.ByFeaturelinePoints(new List<FeaturelinePoint> { FlPosition(1, 2, 3) }));
    }

    [Fact]
    public void PointsCoincidentInPlanDropOnlyTheirPair()
    {
        var pairs = PointPair.ByFeaturelinePoints(new List<FeatureLinePoint>
        {
            FlPoint(0, 0, 0, 0), FlPoint(0, 0, 5, 1), FlPoint(4, 0, 5, 2),
        });
        var infos = PointsOrganization.ByFeaturelinePoints(new List<FeaturelinePoint>
        {
            FlPosition(0, 0, 0), FlPosition(0, 3, 0), FlPosition(0, 3, 7),
        });

        Assert.Equal(1, Assert.Single(pairs).FirstStation);
        AssertAt(0, 3, 0, Assert.Single(infos).Last);
    }

    [Fact]
    public void ChordYAxisPointsLeftOfTravelWhateverTheHeights()
    {
        var pair = PointPair.ByFeaturelinePoints(new List<FeatureLinePoint> { FlPoint(2, 2, 0), FlPoint(2, 7, 40) })[0];
        var info = PointsOrganization.ByFeaturelinePoints(new List<FeaturelinePoint> { FlPosition(5, 0, 9), FlPosition(0, 0, -9) })[0];

        // Travel is +Y here, so left is -X and (0, 1) lands at (1, 2).
        AssertAt(1, 2, 0, InChord(pair.ChordCS, 0, 1));
        AssertAt(5, -1, 0, InChord(info.ChordCS, 0, 1));
        Assert.Equal(5, pair.ChordDistanceXY, 9);
        Assert.Equal(180, info.FirstPointAngle);
    }

    [Fact]
    public void FirstAndLastFollowTheDocumentTransformButChordCSStays()
    {
        // X goes to Y and Y to -X, so (1, 0, 2) becomes (100, 201, 52).
        DocumentManager.Instance.CurrentDBDocument.TotalTransform =
            new Transform(new XYZ(100, 200, 50), new XYZ(0, 1, 0), new XYZ(-1, 0, 0));

        var pair = PointPair.ByFeaturelinePoints(new List<FeatureLinePoint> { FlPoint(1, 0, 2), FlPoint(4, 4, 3) })[0];

        AssertAt(100, 201, 52, pair.First);
        AssertAt(96, 204, 53, pair.Last);
        // The XY point takes the transform's origin height, 50, not zero.
        AssertAt(100, 201, 50, pair.FirstXY);
        AssertAt(96, 204, 50, pair.LastXY);
        Assert.Equal(5, pair.ChordDistanceXY, 9);
        // ChordCS is built from the untransformed points: origin (1, 0), axis (3, 4) / 5.
        AssertAt(1, 0, 0, InChord(pair.ChordCS, 0, 0));
        AssertAt(1.6, 0.8, 0, InChord(pair.ChordCS, 1, 0));
    }
}
