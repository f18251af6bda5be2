using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using AmebaHost;
using Grasshopper.Kernel;
using NorraDex;
using Rhino.Geometry;
using Xunit;
using static Ameba.Tests.TestData;

namespace Ameba.Tests
{
    [Collection("host")]
    public class Model2DTests
    {
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "Model2DTests");
        static readonly string Xml = Path.Combine(Dir, "Quametro", "plate", "mesh.xml");

        static string Msg(IGH_DocumentObject c, GH_RuntimeMessageLevel l) => string.Join("\n", ((GH_Component)c).RuntimeMessages(l));
        static int Node(double x, double y) => GlobalVariable.VerticesIndex[new Point3d(x, y, 0)];

        // Text inputs are parsed as the example host parses them, items joined by '|'.
        static GH_Component Solve(string name, params (string, object)[] inputs) =>
            Run(name, inputs.Select(i => (i.Item1, i.Item2 is string s ? s.Split('|').Select(x => Host.Parse(x)).ToArray() : i.Item2)).ToArray());

        // The 10 x 5 plate (or another region) meshed with size 1: through the menu the first time, then reloaded from mesh.xml.
        static GH_Component Plate(bool fresh = false, string name = "plate", string geometry = "rect(0,0;10,5)")
        {
            if (fresh && Directory.Exists(Dir)) Directory.Delete(Dir, true);
            GlobalVariable.Dim = 0;
            var m = Solve("AmebaMesh", ("Filepath", Dir), ("Model Name", name), ("Geometry", geometry), ("Size", 1.0));
            if (File.Exists(Path.Combine(Dir, "Quametro", name, "mesh.xml"))) return m;
            Host.Click(m, "生成网格");
            Host.Settle();
            return m;
        }

        [Fact]
        public void MenuMeshesThePlateIntoTriangles()
        {
            var m = Plate(true);
            var tris = File.ReadAllText(Xml).Split(new[] { "<triangle " }, 0).Length - 1;
            Assert.True(tris > 50);
            Assert.Equal("当前网格信息为：\n" + tris, m.Message);
            Assert.Equal(2, GlobalVariable.Dim);
            Assert.Equal(tris, GlobalVariable.ElementArea.Count);
            Assert.Equal(new Point3d(10, 5, 0), GlobalVariable.ExternalMesh.GetBoundingBox(true).Max);
            GlobalVariable.Dim = 0;
            m.ExpireSolution(true);
            Assert.Equal(2, GlobalVariable.Dim);
            Assert.Contains("\n" + tris + "。", Msg(m, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void MenuMeshesTheRegionOfAClosedCurve()
        {
            Plate(true, "L", "poly(0,0,0;10,0,0;10,4,0;4,4,0;4,10,0;0,10,0;0,0,0)");
            var x = GlobalVariable.ExternalMesh;
            Point3d P(int i) => x.Vertices[i];
            Assert.Equal(10 * 4 + 4 * 6, x.Faces.Sum(f => Vector3d.CrossProduct(P(f.B) - P(f.A), P(f.C) - P(f.A)).Length / 2), 6);
        }

        [Fact]
        public void MeshRefusesSpacesSymbolsAndSeveralGeometries()
        {
            GlobalVariable.Value = 0.5;
            var ok = Solve("AmebaMesh", ("Filepath", Dir + "2"), ("Model Name", "板_2-a"), ("Geometry", "rect(0,0;1,1)"));
            Assert.Equal("", Msg(ok, GH_RuntimeMessageLevel.Warning));
            Assert.Equal(0.5, GlobalVariable.Value);
            var space = Solve("AmebaMesh", ("Filepath", "/tmp/a b"), ("Model Name", "a"));
            Assert.Equal("网格路径不可包含英文空格", Msg(space, GH_RuntimeMessageLevel.Remark));
            var symbol = Solve("AmebaMesh", ("Filepath", Dir), ("Model Name", "a.b"));
            Assert.Equal("模型名不可包含符号", Msg(symbol, GH_RuntimeMessageLevel.Warning));
            var two = Solve("AmebaMesh", ("Filepath", Dir), ("Model Name", "a"), ("Geometry", "rect(0,0;1,1)|rect(0,0;2,2)"));
            Assert.Equal("仅支持单一输入", Msg(two, GH_RuntimeMessageLevel.Warning));
            Assert.Equal("", Out(two, "netMesh"));
        }

        // With no geometry the menu meshes nothing; an open curve is no region to mesh.
        [Fact]
        public void MeshNeedsARegionToMesh()
        {
            var dir = Dir + "3";
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            var none = Solve("AmebaMesh", ("Filepath", dir), ("Model Name", "none"), ("Size", 1.0));
            Host.Click(none, "生成网格");
            Host.Settle();
            Assert.Equal("", Msg(none, GH_RuntimeMessageLevel.Warning));
            Assert.Equal("未找到网格文件，图像呈空白。", Msg(none, GH_RuntimeMessageLevel.Remark).Split('\n').Last());
            Assert.False(File.Exists(Path.Combine(dir, "Quametro", "none", "none.stp")));
            var line = Solve("AmebaMesh", ("Filepath", dir), ("Model Name", "line"), ("Geometry", "line(0,0,0;1,0,0)"));
            Assert.Equal("输入的几何类型非法\n支持输入曲线、平面曲面或非面状实体", Msg(line, GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void DomainsAreCellsNearCurvesOrOnSurfaces()
        {
            Plate();
            var d = Solve("Domain2D", ("Pts", "line(0,0,0;0,5,0)|rect(8,0;10,2)"), ("Tol", 0.5));
            var cells = GlobalVariable.ElementArea;
            string Expect(System.Func<Point3d, bool> f) => "单元索引：" + string.Concat(cells.Where(e => f(e.Key)).Select(e => "{" + e.Value + "}"));
            Assert.Equal(Expect(p => p.X <= 0.5) + " | " + Expect(p => p.X >= 8 && p.Y <= 2), Out(d, "Index"));
            var n = Solve("NondesignDomain2D", ("UNREADABLE_268", "line(0,0,0;0,5,0)|rect(8,0;10,2)"), ("UNREADABLE_426", 0.5));
            Assert.Equal(2, Host.Items(n, "UNREADABLE_1508").Count);
        }

        [Fact]
        public void LoadsOnPointCurveAndSurfaceAreScaled()
        {
            Plate();
            var l = Solve("Load2D", ("Geometry", "pt(9.9,0.1,0)|line(10,0,0;10,5,0)|rect(0,0;2,5)"), ("Fx", 1.0), ("Fy", "-1|2|3"), ("Epsilon", 0.01));
            var loads = Host.Items(l, "Load");
            Assert.Equal($"pt{Node(10, 0)}  Fx 1 Fy -1", loads[0]);
            var edge = GlobalVariable.VerticesIndex.Where(v => v.Key.X > 9.99).Select(v => $"pt{v.Value} ");
            Assert.Equal($"{string.Concat(edge)} Fx {5.0 / edge.Count()} Fy {10.0 / edge.Count()}", loads[1]);
            var area = GlobalVariable.VerticesIndex.Count(v => v.Key.X <= 2);
            Assert.EndsWith($" Fx {10.0 / area} Fy {30.0 / area}", loads[2]);
        }

        [Fact]
        public void NormalAndTangentLoadsOnLinesAndCircles()
        {
            Plate();
            var n = Solve("NormalLoad2D", ("C", "line(0,5,0;10,5,0)|circle(5,2.5,0;1)"), ("F0", 10.0), ("F1", 20.0), ("T", 0.3));
            var loads = Host.Items(n, "Nodes");
            Assert.StartsWith($"{Node(10, 5)},0.00,-20.00 {Node(0, 5)},0.00,-10.00 ", loads[0]);
            var ring = loads[1].Split(' ');
            Assert.All(ring, r => Assert.Equal(10, new Vector3d(double.Parse(r.Split(',')[1]), double.Parse(r.Split(',')[2]), 0).Length, 1));
            var t = Solve("TangentLoad2D", ("UNREADABLE_306", "circle(5,2.5,0;1)"), ("UNREADABLE_3236", 2.0), ("UNREADABLE_464", 0.3));
            Assert.Equal(ring.Length, Out(t, "UNREADABLE_598").Split(new[] { "UNREADABLE_2062" }, 0).Length - 1);
            // A circle shorter than 5 units still previews its arrows.
            var small = new Grasshopper.Kernel.Parameters.Param_Curve();
            Host.Document.AddObject(small, false);
            small.SetPersistentData(Host.Parse("circle(5,2.5,0;0.5)"));
            Assert.Contains(Host.Preview(Run("NormalLoad2D", ("C", small), ("F0", 10.0), ("F1", 20.0), ("T", 0.3))), c => c.StartsWith("DrawLineArrow"));
            Assert.Contains(Host.Preview(Run("TangentLoad2D", ("UNREADABLE_306", small), ("UNREADABLE_3236", 2.0), ("UNREADABLE_464", 0.3))), c => c.StartsWith("DrawLineArrow"));
        }

        [Fact]
        public void SupportsTakeNodesNearTheCurveWithTheirFlags()
        {
            Plate();
            var s = Solve("Support2D", ("Supp", "line(0,0,0;0,5,0)"), ("XDisp", 1), ("YDisp", 0), ("T", 0.01));
            var nodes = string.Concat(GlobalVariable.VerticesIndex.Where(v => v.Key.X == 0).Select(v => v.Value + "、"));
            Assert.Equal($"({nodes};1;0)", Out(s, "Ss"));
            var half = Run("Support2D", ("Supp", Host.Parse("line(0,0,0;0,5,0)")), ("XDisp", 0.5), ("YDisp", "0.25"), ("T", 0.01));
            Assert.Equal($"({nodes};0.5;0.25)", Out(half, "Ss"));
        }

        [Fact]
        public void PreProcessingWritesTheModelAndSolverPublishesIt()
        {
            var m = Plate();
            var s = Solve("Support2D", ("Supp", "pt(0,0,0)"), ("XDisp", 1), ("YDisp", 1));
            var l = Solve("Load2D", ("Geometry", "pt(10,0,0)"), ("Fy", -1.0));
            var p = Solve("PreProcessing", ("Mesh", m.Params.Output[0]), ("Supports", s.Params.Output[0]), ("Loads", l.Params.Output[0]), ("Element Type", "TRI3"),
                ("Model Name [WARNING:Chinese character or space is prohibited]", "plate"), ("Load [Recommend -9.8]", new Vector3d(0, -9.8, 0)));
            var text = File.ReadAllLines(Path.Combine(Dir, "DATA", "plate.ameba"));
            Assert.Contains("*Element Type = TRI3", text);
            Assert.Contains(text, t => t.StartsWith($"*Support Types = ({Node(0, 0)}、;1;1)\t"));
            Assert.Contains(text, t => t.StartsWith($"*Load Types = pt{Node(10, 0)}  Fx 0 Fy -1\t"));
            Assert.Contains("*Load [m/s²] = 0,-9.8,0, ", text);
            Assert.Contains(text, t => t.StartsWith("*Poisson's Ratio = 0.3\t"));
            Assert.Contains("*Density = 7.85", text);
            Solve("AmebaSolver", ("Data", p.Params.Output[0]));
            using (var r = new BinaryReader(MemoryMappedFile.OpenExisting("Temporary").CreateViewStream()))
                Assert.Equal(Dir + " plate", r.ReadString() + " " + r.ReadString());
        }

        [Fact]
        public void PreProcessingTakesOneGravityAndNeverWithOtherLoads()
        {
            var m = Plate();
            GH_Param<LoadType> Source(string name)
            {
                var g = new LoadParameter { Name = name };
                Host.Document.AddObject(g, false);
                g.SetPersistentData(new LoadType("g"));
                return g;
            }
            GH_Component Pre(params string[] names)
            {
                var p = Solve("PreProcessing", ("Mesh", m.Params.Output[0]), ("Supports", new SupportsType("x")), ("Element Type", "TRI3"),
                    ("Model Name [WARNING:Chinese character or space is prohibited]", "plate"));
                Host.Set(p, "Loads", names.Select(Source).ToArray());
                p.ExpireSolution(true);
                return p;
            }
            Assert.Equal("Only one GravityType can be used in this component!这里只能输入一个重力！", Msg(Pre("Gravity", "Gravity"), GH_RuntimeMessageLevel.Warning));
            Assert.Equal("Cannot use both GravityType and other LoadTypes!请不要同时使用重力和荷载！", Msg(Pre("Gravity", "Load"), GH_RuntimeMessageLevel.Warning));
        }
    }
}
