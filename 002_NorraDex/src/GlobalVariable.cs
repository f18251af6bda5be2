/*
 * Holds process-wide state in static properties that any code may read or replace: a coefficient,
 * a dimension, a mesh, two point-keyed integer dictionaries, an index list, a MeshAssembly and a
 * server address. Only the address has an initial value, so every other field reads as 0 or null
 * until something assigns it, and readers must run after that assignment. Being static, each value
 * is shared by every caller in the process, and the last assignment wins.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace NorraDex
{
    public static class GlobalVariable
    {
        private static double gCoefficientValue;
        private static int dimension;
        private static Mesh xMesh;
        /// <summary>
        /// Point3d keys match only when all three coordinates are exactly equal, so a point off by
        /// rounding finds no entry.
        /// </summary>
        private static Dictionary<Point3d, int> elementSurfaceArea;
        private static Dictionary<Point3d, int> dictVerticesIndex;
        private static List<int> nondesignIndex;
        private static MeshAssembly meshAssembly;

        public static double Value
        {
            get { return gCoefficientValue; }
            set { gCoefficientValue = value; }
        }

        public static int Dim
        {
            get { return dimension; }
            set { dimension = value; }
        }

        public static Mesh ExternalMesh
        {
            get { return xMesh; }
            set { xMesh = value; }
        }

        public static Dictionary<Point3d, int> ElementArea
        {
            get { return elementSurfaceArea; }
            set { elementSurfaceArea = value; }
        }

        public static Dictionary<Point3d, int> VerticesIndex
        {
            get { return dictVerticesIndex; }
            set { dictVerticesIndex = value; }
        }

        public static List<int> NondesignIndex
        {
            get { return nondesignIndex; }
            set { nondesignIndex = value; }
        }

        /// <summary>
        /// The sign-in server's base address, ending in "/": a setting that points at this machine.
        /// </summary>
        public static string baseAdddress { get; set; } = "http://localhost:5000/";

        public static string AmebaVersion { get { return PreProcessing.AmebaVer; } }

        public static MeshAssembly MeshAssembly
        {
            get { return meshAssembly; }
            set { meshAssembly = value; }
        }
    }
}
