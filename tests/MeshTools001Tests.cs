using System.IO;
using System.Linq;
using AmebaHost;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static Ameba.Tests.TestData;

namespace MeshTools001
{
    [Collection("host")]
    public class MeshTools001Tests
    {
        static GH_Component Run(string name, params (string, object)[] inputs) => Ameba.Tests.TestData.Run("Ameba." + name, inputs);

        [Fact]
        public void FillHolesFansTheOuterLoopOfAGridIntoAClosedMesh()
        {
            var m = Vals<Mesh>(Run("FillHoles", ("M", Grid())), "Mesh")[0];
            Assert.Equal(9 + 12, m.Faces.Count);
            Assert.Equal((0, 0), Edges(m));
            Assert.Equal(6, Vals<Mesh>(Run("FillHoles", ("M", Obj(Cube))), "Mesh")[0].Faces.Count);
        }

        [Fact]
        public void FillHolesRefusesANonManifoldMesh()
        {
            var c = Run("FillHoles", ("M", Obj(Fin)));
            Assert.Equal("", Out(c, "Mesh"));
            Assert.Contains("This mesh has non-Manifold edges.", c.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void MeshCheckerReportsNakedAndNonManifoldEdgesAndFlippedNormals()
        {
            var c = Run("MeshChecker", ("M", Obj(Fin)));
            Assert.Equal("There're 9 naked edges detected. They have been outputted. | There's 1 noneManifold edge detected. They have been outputted. | "
                + "There're 9 naked edges detected.Please use Ameba_UnifyNormals to reorient faces normal.", Out(c, "Check"));
            Assert.Equal(9, Host.Items(c, "BadEdges").Count);
            Assert.Single(Vals<int>(c, "Index"));
        }

        [Fact]
        public void DualWithBoundaryMakesACellPerVertex()
        {
            Assert.Equal(4, Vals<Curve>(Run("DualWithBoundary", ("M", Grid())), "Dual Curves").Length);
            var cells = Vals<Curve>(Run("DualWithBoundary", ("M", Grid()), ("Bc", true)), "Dual Curves");
            Assert.Equal(16, cells.Length);
            Assert.Equal(4 * 2 + 8 * 3 + 4 * 4, cells.Sum(x => x.GetLength()), 6);
        }

        [Fact]
        public void Rebuilding2dSmoothsTheNakedLoopIntoAPlanarBrep()
        {
            var b = Vals<Brep>(Run("Rebuilding2d", ("M", Grid()), ("S", 1)), "Brep");
            Assert.Equal(9 - 4 * 0.5, AreaMassProperties.Compute(b.Single()).Area, 6);
        }

        [Fact]
        public void Rebuilding2dMakesTheInnerLoopAHoleOfTheOuterOne()
        {
            var b = Vals<Brep>(Run("Rebuilding2d", ("M", Grid(4)), ("S", 0)), "Brep");
            Assert.Equal(9 - 1, AreaMassProperties.Compute(b.Single()).Area, 6);
        }

        [Fact]
        public void Remeshing3dShowsTheGridBoxThenTheVoxelShellAfterRun()
        {
            var c = Run("Remeshing3d", ("M", Obj(Cube)), ("C", 4));
            Assert.Equal("auto", c.Message);
            Assert.Equal(6, Vals<Mesh>(c, "Mesh")[0].Faces.Count);
            Host.Click(c, "Run \n執行處理");
            Host.Settle();
            Assert.Equal(6 * 16, Vals<Mesh>(c, "Mesh")[0].Faces.Count);
            Assert.Equal("cooked", c.Message);
        }

        // A box three times as tall as wide, and the unit cube seen from a plane whose grid cells meet its triangles' shared edges.
        [Theory]
        [InlineData(3, "plane(0,0,0;0,0,1)", 0.13, 6 * 6 * 2 + 6 * 15 * 4)]
        [InlineData(1, "plane(0,0,0;0,1,0)", 0.1, 6 * 6 * 6)]
        public void Remeshing3dShellsTheWholeBox(float height, string plane, double offset, int faces)
        {
            var m = Obj(Cube);
            for (int i = 0; i < m.Vertices.Count; i++) m.Vertices[i] = new Point3f(m.Vertices[i].X, m.Vertices[i].Y, m.Vertices[i].Z * height);
            var c = Run("Remeshing3d", ("M", m), ("P", Host.Parse(plane)), ("C", 6), ("O", offset));
            Host.Click(c, "Run \n執行處理");
            Host.Settle();
            Assert.Equal(faces, Vals<Mesh>(c, "Mesh")[0].Faces.Count);
        }

        // The second component's solve, while the first one's cell tasks still run, leaves the first one's mesh as it was.
        [Fact]
        public void Remeshing3dShellsEachComponentsOwnMesh()
        {
            var far = Obj(Cube);
            for (int i = 0; i < far.Vertices.Count; i++) far.Vertices[i] = new Point3f(far.Vertices[i].X + 100, far.Vertices[i].Y, far.Vertices[i].Z);
            var a = Run("Remeshing3d", ("M", Obj(Cube)), ("C", 20));
            var b = Run("Remeshing3d", ("M", far), ("C", 20));
            Host.Click(a, "Run \n執行處理");
            Host.Click(b, "Run \n執行處理");
            Host.Settle();
            Assert.Equal(0, Vals<Mesh>(a, "Mesh")[0].GetBoundingBox(true).Min.X, 0);
            Assert.Equal(100, Vals<Mesh>(b, "Mesh")[0].GetBoundingBox(true).Min.X, 0);
        }

        [Fact]
        public void Remeshing3dRefusesCellsSmallerThanTheModelTolerance()
        {
            var m = Obj(Cube);
            for (int i = 0; i < m.Vertices.Count; i++) m.Vertices[i] = new Point3f(m.Vertices[i].X / 100, m.Vertices[i].Y / 100, m.Vertices[i].Z / 100);
            var c = Run("Remeshing3d", ("M", m), ("C", 60), ("O", 0.001));
            Assert.Equal("", Out(c, "Mesh"));
            Assert.Contains("Grid Count is too large for this mesh and the model tolerance \n網格數對此網格及模型公差過大", c.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void HostPrintsTheLateResultOfRemeshing3d()
        {
            var obj = Path.GetTempFileName();
            File.WriteAllText(obj, Cube);
            var w = new StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(w);
            try { Host.Main(new[] { "Remeshing3d", $"Mesh=mesh({obj})", "C=20", "menu=Run \n執行處理" }); }
            finally { System.Console.SetOut(console); File.Delete(obj); }
            Assert.Contains("  Message: cooked", w.ToString());
        }

        [Fact]
        public void SmoothFreeMovesTheCornerUnlessTheBoundaryIsHeld()
        {
            Assert.Equal(new Point3d(0.5, 0.5, 0), Vals<Mesh>(Run("Smooth_Free", ("M", Grid()), ("Iter", 1)), "Mesh")[0].Vertices[0]);
            Assert.Equal(Point3d.Origin, Vals<Mesh>(Run("Smooth_Free", ("M", Grid()), ("Iter", 1), ("HFB", true)), "Mesh")[0].Vertices[0]);
        }

        [Fact]
        public void SubdivisionFreeCatmullClarkAndLoop()
        {
            var cc = Vals<Mesh>(Run("Subdivision_Free", ("M", Obj(Cube)), ("Alg", 0), ("Iter", 1)), "Mesh")[0];
            Assert.Equal(24, cc.Faces.Count);
            Assert.Equal(2.0 / 9, cc.Vertices[0].X, 5);
            var loop = Vals<Mesh>(Run("Subdivision_Free", ("M", Grid()), ("Alg", 1), ("Iter", 1), ("HFB", true)), "Mesh")[0];
            Assert.Equal(18 * 4, loop.Faces.Count);
            Assert.Equal(Point3d.Origin, loop.Vertices[0]);
        }
    }
}
