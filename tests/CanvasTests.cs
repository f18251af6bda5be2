using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AmebaHost;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Base;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using Rhino.Input;
using Xunit;

namespace Ameba.Tests
{
    [Collection("host")]
    public class CanvasTests
    {
        public CanvasTests() => Instances.ActiveCanvas.Document = new GH_Document();

        static GH_Component Solved(string name, params (string, object)[] inputs)
        {
            var c = (GH_Component)Host.Create(name);
            foreach (var (k, v) in inputs) Host.Set(c, k, v);
            Host.Document.NewSolution(false);
            return c;
        }

        // The canvas picture of the document's only object; its bounds start 40 pixels in.
        static Bitmap Render(IGH_DocumentObject obj)
        {
            Instances.ActiveCanvas.Document = new GH_Document();
            Host.Document.AddObject(obj, false);
            return Instances.ActiveCanvas.Render();
        }

        static GH_ObjectResponse DoubleClick(IGH_DocumentObject obj, PointF at) =>
            obj.Attributes.RespondToMouseDoubleClick(Instances.ActiveCanvas, new GH_CanvasMouseEvent(at, MouseButtons.Left));

        // An executable at path that leaves path + ".ran" behind when started.
        static string Script(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\ntouch \"$0.ran\"\n");
            Process.Start("chmod", "+x " + path).WaitForExit();
            return path + ".ran";
        }

        static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void ComponentLayoutSizesBoxAndPillsFromNickNames()
        {
            var c = Solved("Symmetry");
            c.Attributes.Pivot = new PointF(100, 100);
            RectangleF Box()
            {
                c.Attributes.ExpireLayout();
                c.Attributes.PerformLayout();
                RectangleF i0 = c.Params.Input[0].Attributes.Bounds, i1 = c.Params.Input[1].Attributes.Bounds, o = c.Params.Output[0].Attributes.Bounds;
                Assert.Equal(i0.Width, i1.Width);
                Assert.Equal(RectangleF.FromLTRB(i0.Left - 11, i0.Top - 2, o.Right + 11, i1.Bottom + 2), c.Attributes.Bounds);
                return RectangleF.FromLTRB(i0.Right + 3, i0.Top, o.Left - 3, i1.Bottom);
            }
            var box = Box();
            Assert.Equal(new RectangleF(88, box.Y, 24, box.Height), box);
            Assert.True(box.Height > 40 && Math.Abs(box.Y + box.Height / 2 - 100) <= 0.5);
            c.NickName = "S";
            Assert.Equal(40, Box().Height);
            c.NickName = "Symmetry of the model";
            Assert.True(Box().Height > box.Height);
            c.IconDisplayMode = GH_IconDisplayMode.icon;
            Assert.Equal(40, Box().Height);
            float left = c.Params.Input[0].Attributes.Bounds.Left;
            c.Params.Input[1].NickName = "Distance between the planes";
            Assert.True(Box().Left == box.Left && c.Params.Input[0].Attributes.Bounds.Left < left);
        }

        [Fact]
        public void ComponentBorderIsRedOnErrorOrangeOnWarningAndGripsMarkEmptyRequiredInputs()
        {
            int Top(GH_Component c, out Bitmap bmp)
            {
                bmp = Render(c);
                return bmp.GetPixel(40 + (int)c.Attributes.Bounds.Width / 2, 40).ToArgb();
            }
            Assert.Equal(Color.Red.ToArgb(), Top(Solved("AmebaSolver", ("Data", Host.Parse("abc"))), out _));
            var warned = Solved("Symmetry");
            Assert.Equal(Color.DarkOrange.ToArgb(), Top(warned, out var bmp));
            var ok = Solved("Symmetry", ("Geometry", Host.Parse("line(0,0,0;1,0,0)")), ("Distance", 2.0));
            Assert.Equal(Color.FromArgb(90, 90, 90).ToArgb(), Top(ok, out var okBmp));
            // The left of the first input's port ring: OrangeRed while that required input is empty.
            var grip = warned.Params.Input[0].Attributes.InputGrip;
            var b = warned.Attributes.Bounds;
            var ring = bmp.GetPixel((int)(grip.X - b.X + 40 - 4), (int)(grip.Y - b.Y + 40));
            var full = okBmp.GetPixel((int)(grip.X - b.X + 40 - 4), (int)(grip.Y - b.Y + 40));
            Assert.True(ring.R > 200 && ring.G < 150 && full.R < 150, ring + " " + full);
        }

        [Fact]
        public void StepSliderHasNameCellAndIntegerSlider()
        {
            var s = (GH_NumberSlider)Host.Create("AmebaStep");
            Render(s);
            s.Slider.Value = 150.4m;
            var bmp = Render(s);
            var b = s.Attributes.Bounds;
            var slider = s.Slider.Bounds;
            Assert.Equal(GH_SliderAccuracy.Integer, s.Slider.Type);
            Assert.Equal(150m, s.Slider.Value);
            Assert.True(slider.Width == 200 && slider.Right == b.Right && slider.Left - b.Left >= 20, slider + " in " + b);
            // The bar fills the rail up to the value: dark at a quarter, light at nine tenths.
            int y = 40 + (int)b.Height / 2;
            Color Rail(float t) => bmp.GetPixel(40 + (int)(slider.Left - b.Left + 6 + t * (slider.Width - 12)), y);
            Assert.True(Rail(0.25f).R + 40 < Rail(0.9f).R, Rail(0.25f) + " " + Rail(0.9f));
            s.NickName = "Step by step by step";
            Render(s);
            Assert.True(s.Slider.Bounds.Width == 200 && s.Slider.Bounds.Left > slider.Left);
        }

        [Fact]
        public void DisplayTypeListShowsSelectedNameAndArrow()
        {
            var d = (GH_ValueList)Host.Create("DisplayType");
            d.ListItems[0].Selected = true;
            var bmp = Render(d);
            var b = d.Attributes.Bounds;
            var box = d.ListItems[0].BoxRight;
            Assert.Equal(b.Right - 30, box.Left);
            Assert.Equal(b.Right - 20, d.ListItems[1].BoxRight.Left);
            Color At(float x, float y) => bmp.GetPixel((int)(x - b.X + 40), (int)(y - b.Y + 40));
            Assert.True(At(box.X + box.Width / 2, box.Y + 8).R < 100);
            // Somewhere between the arrow and the list's left the name "Standard" is drawn dark.
            Assert.Contains(Enumerable.Range(1, 40).Select(i => At(box.X - i, box.Y + box.Height / 2).R), r => r < 100);
        }

        [Fact]
        public void MenuListsHostItemsMessagesOwnItemsThenHelp()
        {
            var c = Solved("AmebaSolver", ("Data", Host.Parse("abc")));
            var menu = new ContextMenuStrip();
            c.AppendMenuItems(menu);
            var items = menu.Items.Cast<ToolStripItem>().ToList();
            Assert.Equal(new[] { "Solver", "Preview", "Enabled", "-", "Error: Invalid cast: Text to MeshFile", "-", "设置/Settings/設定", "-", "UNREADABLE_14108" },
                items.Select(i => i is ToolStripSeparator ? "-" : i.Text));
            Assert.NotNull(items.Last().Image);
            // Help opens the English page (the installed culture is not the Chinese one): a relative path.
            string cwd = Environment.CurrentDirectory, dir = TempDir();
            try
            {
                Environment.CurrentDirectory = dir;
                var ran = Script(Path.Combine(dir, "NorraDex/chm_files/SuperLogger_333_1x1.html"));
                items.Last().PerformClick();
                for (int i = 0; i < 100 && !File.Exists(ran); i++) Thread.Sleep(50);
                Assert.True(File.Exists(ran));
            }
            finally { Environment.CurrentDirectory = cwd; }
        }

        [Fact]
        public void SolverDoubleClickStartsSettingsProgramFromCategoryFolder()
        {
            var c = Solved("AmebaSolver");
            Assert.True(File.Exists(Path.Combine(Folders.DefaultAssemblyFolder, "Ameba", "Ameba_En.exe")));
            try
            {
                Folders.DefaultAssemblyFolder = TempDir();
                var ran = Script(Path.Combine(Folders.DefaultAssemblyFolder, "Ameba", "Ameba_En.exe"));
                Assert.Equal(GH_ObjectResponse.Handled, DoubleClick(c, PointF.Empty));
                for (int i = 0; i < 100 && !File.Exists(ran); i++) Thread.Sleep(50);
                Assert.True(File.Exists(ran));
            }
            finally { Folders.DefaultAssemblyFolder = null; }
        }

        [Fact]
        public void PickerDoubleClickOutsideDoesNotPick()
        {
            PickQueue.Items.Clear();
            var p = Solved("PointsDomain");
            p.Attributes.PerformLayout();
            Host.Pick(new Point3d(1, 2, 3));
            DoubleClick(p, new PointF(p.Attributes.Bounds.Right + 5, p.Attributes.Bounds.Top));
            Assert.Single(PickQueue.Items);
            PickQueue.Items.Clear();
        }
    }
}
