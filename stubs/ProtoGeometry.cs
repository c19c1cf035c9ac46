// Stand-in for Dynamo's geometry and runtime library (ProtoGeometry): only the members that
// src/ calls. The vector math is handed to MathNet.Spatial.
using System;
using M = MathNet.Spatial.Euclidean;

namespace Autodesk.DesignScript.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public class IsVisibleInDynamoLibraryAttribute : Attribute
    {
        public IsVisibleInDynamoLibraryAttribute(bool visible) { }
    }
}

namespace Autodesk.DesignScript.Geometry
{
    public abstract class Geometry : IDisposable
    {
        public abstract Geometry Transform(CoordinateSystem cs);
        public abstract double DistanceTo(Geometry other);
        public void Dispose() { }
    }

    public class Point : Geometry
    {
        internal readonly M.Point3D P;
        Point(M.Point3D p) { P = p; }

        public double X => P.X;
        public double Y => P.Y;
        public double Z => P.Z;

        public static Point ByCoordinates(double x, double y) => ByCoordinates(x, y, 0);
        public static Point ByCoordinates(double x, double y, double z) => new Point(new M.Point3D(x, y, z));

        /// <summary>Takes this point's coordinates as given in cs: origin + x*X + y*Y + z*Z.</summary>
        public override Geometry Transform(CoordinateSystem cs) => new Point(cs.CS.Transform(P));
        public override double DistanceTo(Geometry other) => P.DistanceTo(((Point)other).P);
    }

    public class Vector
    {
        internal readonly M.Vector3D V;
        internal Vector(M.Vector3D v) { V = v; }

        public static Vector ByTwoPoints(Point start, Point end) => new Vector(end.P - start.P);
        public static Vector ZAxis() => new Vector(new M.Vector3D(0, 0, 1));
        /// <summary>Throws on a zero-length vector.</summary>
        public Vector Normalized() => new Vector(V.Normalize().ToVector3D());
        public Vector Cross(Vector other) => new Vector(V.CrossProduct(other.V));
        /// <summary>The angle in degrees, 0 to 180.</summary>
        public double AngleWithVector(Vector other) => V.AngleTo(other.V).Degrees;
    }

    public class CoordinateSystem
    {
        internal readonly M.CoordinateSystem CS;
        CoordinateSystem(M.CoordinateSystem cs) { CS = cs; }

        /// <summary>Z is X cross Y.</summary>
        public static CoordinateSystem ByOriginVectors(Point origin, Vector xAxis, Vector yAxis) =>
            new CoordinateSystem(new M.CoordinateSystem(origin.P, xAxis.V, yAxis.V, xAxis.V.CrossProduct(yAxis.V)));

        public Vector XAxis => new Vector(CS.XAxis);
    }
}
