// Stand-in for CivilConnection, which links Civil 3D to Dynamo for Revit: feature-line points are
// plain data that the host hands in; RevitUtils reads the current Revit document.
using Autodesk.DesignScript.Geometry;
using Autodesk.Revit.DB;
using RevitServices.Persistence;

namespace CivilConnection
{
    /// <summary>A feature-line point as PointPair reads it.</summary>
    public class FeatureLinePoint
    {
        public FeatureLinePoint(double x, double y, double z, double station, string code, CoordinateSystem cs)
        {
            XYZ = new[] { x, y, z };
            Station = station;
            Code = code;
            CoordinateSystem = cs;
        }

        public double[] XYZ { get; }
        public double X => XYZ[0];
        public double Y => XYZ[1];
        public double Station { get; }
        public string Code { get; }
        public CoordinateSystem CoordinateSystem { get; }
    }

    /// <summary>A feature-line point as PointsOrganization reads it.</summary>
    public class FeaturelinePoint
    {
        public FeaturelinePoint(Point position, CoordinateSystem cs) { Position = position; CoordinateSystem = cs; }
        public Point Position { get; }
        public CoordinateSystem CoordinateSystem { get; }
    }

    public static class RevitUtils
    {
        /// <summary>The current document's total transform, or the identity at the origin.</summary>
        public static CoordinateSystem DocumentTotalTransform()
        {
            Transform t = DocumentManager.Instance.CurrentDBDocument.TotalTransform
                ?? new Transform(new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(0, 1, 0));
            Point zero = Point.ByCoordinates(0, 0, 0);
            return CoordinateSystem.ByOriginVectors(ToPoint(t.Origin),
                Vector.ByTwoPoints(zero, ToPoint(t.BasisX)), Vector.ByTwoPoints(zero, ToPoint(t.BasisY)));
        }

        static Point ToPoint(XYZ v) => Point.ByCoordinates(v.X, v.Y, v.Z);
    }
}
