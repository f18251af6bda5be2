/*
 * Averages an array of float points component by component to give their centroid.
 */
using System.Runtime.CompilerServices;


namespace Rhino.Geometry
{
    public static class Gh_Pointf_Extensions
    {

        [MethodImpl(MethodImplOptions.NoInlining)]

        public static Point3f CentPt(this Point3f[] pts)
        {
            float xv = 0.0f, yv = 0.0f, zv = 0.0f;
            foreach (Point3f p in pts)
            {
                xv += p.X; yv += p.Y; zv += p.Z;
            }
            // Each sum is divided by the point count, so an empty array gives NaN in every
            // component.
            return new Point3f(xv / pts.Length, yv / pts.Length, zv / pts.Length);
        }

    }
}
