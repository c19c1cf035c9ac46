/*
 * Turns an ordered list of featureline points into one record per consecutive pair. Each record
 * holds 3D copies of both end points, the points' own coordinate systems, a horizontal chord
 * coordinate system, and the angle between each end's X axis and the chord direction.
 * ByFeaturelinePoints walks the list once and builds a PointPairInfo for each neighbouring pair,
 * logging and skipping any pair whose construction throws.
 */
using Autodesk.DesignScript.Geometry;
using CivilConnection;
using System;
using System.Collections.Generic;

namespace DynamoSELLEVEL
{



    public class PointPairInfo
    {
        Point _first;
        Point _last;
        //chord

        CoordinateSystem _chordCS;
        CoordinateSystem _firstCS;

        CoordinateSystem _lastCS;
        double _firstDeviation;
        double _lastDeviation;

        public Point First { get { return _first; } }
        public Point Last { get { return _last; } }
        public Point FirstXY { get { return Point.ByCoordinates(_first.X, _first.Y); } }
        public Point LastXY { get { return Point.ByCoordinates(_last.X, _last.Y); } }
        /// <summary>
        /// Horizontal chord length, ignoring Z; the temporary flattened points are disposed after
        /// measuring.
        /// </summary>
        public double ChordDistanceXY { get { using (var f = FirstXY) using (var l = LastXY) { return f.DistanceTo(l); } } }
        public CoordinateSystem FirstCS { get { return _firstCS; } }
        public CoordinateSystem ChordCS { get { return _chordCS; } }
        public CoordinateSystem LastCS { get { return _lastCS; } }

        /// <summary>
        /// Both angles are rounded to 4 decimal places.
        /// </summary>
        public double FirstPointAngle { get { return Math.Round(_firstDeviation, 4); } }
        public double LastPointAngle { get { return Math.Round(_lastDeviation, 4); } }

        public PointPairInfo(FeaturelinePoint start, FeaturelinePoint end)
        {
            this._first = Point.ByCoordinates(start.Position.X, start.Position.Y, start.Position.Z);
            this._last = Point.ByCoordinates(end.Position.X, end.Position.Y, end.Position.Z);

            // Flattening both ends to Z = 0 keeps the chord direction horizontal even when the
            // ends differ in elevation.
            using var startFlat = Point.ByCoordinates(start.Position.X, start.Position.Y);
            using var endFlat = Point.ByCoordinates(end.Position.X, end.Position.Y);

            // The coordinate systems are stored as the same references the input points hold.
            this._firstCS = start.CoordinateSystem;
            this._lastCS = end.CoordinateSystem;

            Vector shortestDirection = Vector.ByTwoPoints(startFlat, endFlat).Normalized();
            //2D COORDINATE SYSTEM NORMAL VECTOR
            Vector normal = Vector.ZAxis().Cross(shortestDirection).Normalized();

            // X runs along the chord and Y along the left normal, so the system's Z points up; its
            // origin is the flattened start point.
            this._chordCS = CoordinateSystem.ByOriginVectors(startFlat, shortestDirection, normal);
            this._firstDeviation = _firstCS.XAxis.AngleWithVector(shortestDirection);
            this._lastDeviation = _lastCS.XAxis.AngleWithVector(shortestDirection);
        }
    }
    public class PointsOrganization
    {
        /// <summary>
        /// n points yield at most n - 1 pairs; 0 or 1 point yields an empty list.
        /// </summary>
        public static IList<PointPairInfo> ByFeaturelinePoints(List<FeaturelinePoint> points)
        {
            Utils.Log($"PointsOrganization.ByFeaturelinePoints started...");
            int index = 0;
            List<PointPairInfo> sectionFramePairsOut = new List<PointPairInfo>();

            if (points.Count == 0) Utils.Log($"PointsOrganization.ByFeaturelinePoints input count = 0, returning null.");
            if (points.Count == 1) Utils.Log($"PointsOrganization.ByFeaturelinePoints input count = 1, returning null.");

            while (index < points.Count - 1)
            {
                // A failing pair is logged and skipped, so later pairs are still built, but output
                // positions then no longer line up with input indices.
                try
                {
                    FeaturelinePoint start = points[index];
                    FeaturelinePoint end = points[index + 1];
                    PointPairInfo pointPairInfo = new PointPairInfo(start, end);
                    sectionFramePairsOut.Add(pointPairInfo);

                }
                catch (Exception ex)
                {
                    Utils.Log($"PointsOrganization.ByFeaturelinePoints error {ex.Message}.");
                }
                index++;
            }
            Utils.Log($"PointsOrganization.ByFeaturelinePoints ended...");
            return sectionFramePairsOut;
        }
    }
}
