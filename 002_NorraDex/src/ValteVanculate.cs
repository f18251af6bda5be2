/*
 * Static geometry helpers. Three of them split a RhinoCommon curve into points at equal-length
 * segment parameters, and one maps any number smoothly into a range that runs from minus to plus a
 * maximum.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace NorraDex
{
    public static class ValteVanculate
    {
        /// <summary>
        /// Splits the curve into segments of about 5 units. A length of 23 gives (int)4.6 = 4
        /// segments, and 5 points when addEnd is true. Curves shorter than 5 units get one
        /// segment.
        /// </summary>
        public static List<Point3d> DivFromCurveLength(Curve curve, bool addEnd)
        {
            var points = new List<Point3d>(); 
            int seg = Math.Max(1, (int)(curve.GetLength() / 5));
            var div_param = curve.DivideByCount(seg, addEnd);
            foreach(var t in div_param)
            {
                points.Add(curve.PointAt(t));
            }

            return points;
        }

        /// <summary>
        /// Works like DivFromCurveLength but also returns, through t, the curve parameters of the
        /// points, in the same order as the list.
        /// </summary>
        public static List<Point3d> DivFromCurveLengthOutT(Curve curve, bool addEnd, out double[] t)
        {
            var points = new List<Point3d>();
            int seg = Math.Max(1, (int)(curve.GetLength() / 5));
            t = curve.DivideByCount(seg, addEnd);
            foreach (var t_value in t)
            {
                points.Add(curve.PointAt(t_value));
            }

            return points;
        }

        /// <summary>
        /// Uses the given segment count directly instead of deriving it from the curve length.
        /// </summary>
        public static List<Point3d> DivFromCurve(Curve curve, int seg, bool addEnd)
        {
            var points = new List<Point3d>();
            var div_param = curve.DivideByCount(seg, addEnd);
            foreach (var t in div_param)
            {
                points.Add(curve.PointAt(t));
            }

            return points;
        }

        /// <summary>
        /// Scales a logistic curve to lie strictly between -max and max. With max 10: x = 0 gives
        /// 0.5 * 20 - 10 = 0, and x = 2 gives about 0.881 * 20 - 10 ≈ 7.62. Large positive or
        /// negative x approach 10 or -10.
        /// </summary>
        public static double ChangeSize(double x, double max)
        {
            return ((1 / (1 + Math.Pow(Math.E, -x))) * max * 2) - max;
        }
    }
}
