// Stand-in for Rhino's Point3dList (a list of points).
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
    public class Point3dList : List<Point3d>
    {
        public Point3dList() { }
        public Point3dList(IEnumerable<Point3d> collection) : base(collection) { }

        public Point3d First => this[0];

        public int ClosestIndex(Point3d testPoint)
        {
            int best = -1;
            double d = double.MaxValue;
            for (int i = 0; i < Count; i++)
            {
                double di = this[i].DistanceTo(testPoint);
                if (di < d) { d = di; best = i; }
            }
            return best;
        }
    }
}
