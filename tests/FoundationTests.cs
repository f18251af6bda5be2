using System.Linq;
using AmebaHost;
using Grasshopper.Kernel;
using Xunit;
using static Ameba.Tests.TestData;

namespace Ameba.Tests
{
    [Collection("host")]
    public class FoundationTests
    {

        [Fact]
        public void PluginStartsWithEveryComponent()
        {
            var names = Host.ComponentTypes().Select(t => t.Name).ToList();
            Assert.Contains("AmebaMesh", names);
            Assert.Contains("PreProcessing", names);
            var mesh = (GH_Component)Host.Create("AmebaMesh");
            Assert.Equal(new[] { "Filepath", "Model Name", "Geometry", "Size" }, mesh.Params.Input.Select(p => p.Name));
        }

        [Fact]
        public void MaterialMenuPicksPresetOrUserValues()
        {
            var m = Host.Create<AmebaMaterial>();
            Host.Document.NewSolution(false);
            Host.Click(m, "Nylon");
            Assert.Equal("2910,0.41", Out(m, "Material"));
            Assert.Equal("2910,0.41", InCommaCulture(() => { ((GH_Component)m).ExpireSolution(true); return Out(m, "Material"); }));
            Host.Click(m, "User Defined");
            Host.Set(m, "E", 200.0);
            Host.Set(m, "v", 0.6);
            Host.Document.NewSolution(false);
            Assert.Equal("", Out(m, "Material"));
            Assert.Contains("Wrong v! Possion ratio only within [0~0.5]", ((GH_Component)m).RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Host.Set(m, "v", 0.5);
            Host.Document.NewSolution(false);
            Assert.Equal("200,0.5", Out(m, "Material"));
        }

        [Fact]
        public void OptParametersTextFromInputsAndDefaults()
        {
            NorraDex.GlobalVariable.Value = 2;
            var o = Host.Create<OptParameters>();
            Host.Set(o, "MinOrMax", 0);
            Host.Document.NewSolution(false);
            Assert.Equal("0.5_0.05_6_Min", Out(o, "OptParameters"));
        }

        [Fact]
        public void SymmetryWritesLinesPlanesAndDistance()
        {
            var s = Host.Create<Symmetry>();
            Host.Set(s, "Geometry", Host.Parse("line(1,1,0;1,2,5)"), Host.Parse("plane(1,2,3;0,0,1)"));
            Host.Set(s, "Distance", 2.0);
            Host.Document.NewSolution(false);
            Assert.Equal("1,1,1,2\n0,0,1,1,2,3\nDistance=2", Out(s, "Geometry"));
        }

        [Fact]
        public void MultipleLoadCaseGroupsAndGrowsWhenLastInputIsWired()
        {
            var first = Host.Create<MultipleLoadCase>();
            Host.Set(first, "LoadGroup 1", Host.Parse("a{1}"), Host.Parse("b{2}"));
            var second = (GH_Component)Host.Create<MultipleLoadCase>();
            Host.Set(second, "LoadGroup 2", Host.Output(first, "LoadCase"));
            Host.Document.NewSolution(false);
            Assert.Equal("[a{1},b{2}]", Out(first, "LoadCase"));
            Assert.Equal("[[a{1},b{2}]]", Out(second, "LoadCase"));
            Assert.Equal("LoadGroup 3", second.Params.Input.Last().Name);
        }

        [Fact]
        public void ValueListsOutputTheirSelectedItem()
        {
            var s = Host.Create<Sensitivity>();
            var d = Host.Create<DisplayType>();
            Host.Document.NewSolution(false);
            Assert.Equal("F", Out(s, "Sensitivity"));
            Assert.Equal("True", Out(d, "DisplayType"));
            Host.Click(s, "Displacement");
            Assert.Equal("U", Out(s, "Sensitivity"));
        }
    }
}
