/*
 * Splits an ordered list of feature line points into consecutive pairs and exposes geometry for
 * each pair. The constructor builds a plan-view chord coordinate system from the two points, and
 * the angles between that chord and each point's own X axis. The point properties map raw
 * coordinates through the document's total transform on every call. The chord system and the
 * per-point systems are returned without that transform.
 */
using Autodesk.DesignScript.Geometry;
using CivilConnection;
using System;
using System.Collections.Generic;

namespace DynamoSELLEVEL
{
    public class PointPair
    {

        FeatureLinePoint _first;
        FeatureLinePoint _last;

        
        /// <summary>
        /// Built once in the constructor: the origin is the first point flattened to Z = 0, and X
        /// runs along the plan chord. Y is Z cross X, which is X turned 90° counterclockwise, so a
        /// chord along +X gives +Y.
        /// </summary>
        CoordinateSystem _chordCS;
        
        /// <summary>
        /// Angle between each endpoint's coordinate-system X axis and the plan chord direction,
        /// fixed at construction.
        /// </summary>
        double _firstDeviation;
        double _lastDeviation;

        public Point First
        {
            // Each call builds a new Point from the stored XYZ and transforms it, so repeated
            // reads return separate geometry objects that the caller owns.
            get
            {
                CoordinateSystem csTotal = RevitUtils.DocumentTotalTransform();
                dynamic xyz = _first.XYZ;
                return (Point)Point.ByCoordinates(xyz[0], xyz[1], xyz[2]).Transform(csTotal);
            }
        }

        public Point Last
        {
            get
            {
                CoordinateSystem csTotal = RevitUtils.DocumentTotalTransform();
                dynamic xyz = _last.XYZ;
                return (Point)Point.ByCoordinates(xyz[0], xyz[1], xyz[2]).Transform(csTotal);
            }
        }

        /// <summary>
        /// Same as First but with Z forced to 0 before the transform, which projects the point onto
        /// the plan.
        /// </summary>
        public Point FirstXY
        {
            get
            {
                CoordinateSystem csTotal = RevitUtils.DocumentTotalTransform();
                dynamic xyz = _first.XYZ;
                return (Point)Point.ByCoordinates(xyz[0], xyz[1], 0).Transform(csTotal);
            }
        }
        public Point LastXY
        {
            get
            {
                CoordinateSystem csTotal = RevitUtils.DocumentTotalTransform();
                return (Point)Point.ByCoordinates(_last.X, _last.Y, 0).Transform(csTotal);
            }
        }

        public string FirstCode { get => _first.Code;}
        public string LastCode { get => _last.Code; }

        
        /// <summary>
        /// Both flattened points are created fresh by their getters, measured after the document
        /// transform, then disposed so the temporary geometry is not kept.
        /// </summary>
        public double ChordDistanceXY
        {
            get
            {
                Point f = FirstXY;
                Point l = LastXY;
                double dist = f.DistanceTo(l);
                f.Dispose();
                l.Dispose();

                return dist;
            }
        }

        /// <summary>
        /// Returned as stored on the feature line point, without the document transform applied to
        /// First and Last.
        /// </summary>
        public CoordinateSystem FirstCS
        {
            get
            {
                return _first.CoordinateSystem;
            }
        }
        public CoordinateSystem ChordCS
        {
            get
            {
                return _chordCS;
            }
        }
        public CoordinateSystem LastCS
        {
            get
            {
                return _last.CoordinateSystem;
            }
        }

        public double FirstStation
        {
            get
            {
                // Rounded to four decimals, so a station of 12.345678 reads as 12.3457.
                return Math.Round(_first.Station, 4);
            }
        }

        public double LastStation
        {
            get
            {
                return Math.Round(_last.Station, 4);
            }
        }

        /// <summary>
        /// Reports only the first point's code, the same value as FirstCode.
        /// </summary>
        public string Code
        {
            get
            {
                return _first.Code;
            }
        }

        public double FirstPointAngle
        {
            get
            {
                return Math.Round(_firstDeviation,4);
            }
        }

        public double LastPointAngle
        {
            get
            {
                return Math.Round(_lastDeviation,4);
            }
        }

        private PointPair(FeatureLinePoint start, FeatureLinePoint end)
        {
            CoordinateSystem csTotal = RevitUtils.DocumentTotalTransform();
            _first = start;
            _last = end;

            using Point fMathPoint = Point.ByCoordinates(_first.X, _first.Y, 0);
            using Point lMathPoint = Point.ByCoordinates(_last.X, _last.Y, 0);

            // The chord uses the raw plan X and Y of both points, not the transformed positions.
            Vector chordDir = Vector.ByTwoPoints(fMathPoint, lMathPoint).Normalized();
            Vector chordDirY = Vector.ZAxis().Cross(chordDir).Normalized();

            _chordCS = CoordinateSystem.ByOriginVectors(fMathPoint, chordDir, chordDirY);
            _firstDeviation = _first.CoordinateSystem.XAxis.AngleWithVector(chordDir);
            _lastDeviation = _last.CoordinateSystem.XAxis.AngleWithVector(chordDir);
        }

        /// <summary>
        /// Pairs each point with the next one, so four points give the pairs (0,1), (1,2) and
        /// (2,3), and each interior point is shared by two pairs. Fewer than two points skips the
        /// loop and returns an empty list. If building a pair throws, the pair is logged and left
        /// out, and the loop moves on.
        /// </summary>
        public static IList<PointPair> ByFeaturelinePoints(List<FeatureLinePoint> points)
        {
            Utils.Log($"PointsOrganization.ByFeaturelinePoints started...");
            int index = 0;
            var result = new List<PointPair>();
            if (points.Count == 0) Utils.Log($"PointsOrganization.ByFeaturelinePoints input count = 0, returning null.");
            if (points.Count == 1) Utils.Log($"PointsOrganization.ByFeaturelinePoints input count = 1, returning null.");
            while (index < points.Count-1)
            {
                try
                {
                    var firstPoint = points[index];
                    var lastPoint = points[index+1];

                    var pair = new PointPair(firstPoint, lastPoint);

                    result.Add(pair);
                }
                catch (Exception ex)
                {
                    Utils.Log($"PointsOrganization.ByFeaturelinePoints error {ex.Message}.");
                }
                index += 1;
            }
            Utils.Log($"PointsOrganization.ByFeaturelinePoints ended...");
            return result;
        }
    }
}
