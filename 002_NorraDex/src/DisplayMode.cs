/*
 * Builds a coloured Grasshopper preview of an analysis result from two files. One is a mesh file
 * and the other is a results text file. The results file gives a per-element validity flag and,
 * optionally, per-node rows of Mises, principal and displacement values. SolveInstance gathers the
 * inputs, parses the results file and picks one of three builders by the Result integer. Each
 * builder rebuilds the mesh keeping only valid elements, and tetrahedra are reduced to their outer
 * faces. The builders fill the static legend lists colorSwatches and scaleLabels, which
 * DrawViewportMeshes later paints in the viewport. Because the legend lists, ShowAxis and
 * MeshColor are static, every instance of every subclass shares them, and the component that
 * solved last decides what is drawn.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace NorraDex
{
    /// <summary>
    /// Abstract base: subclasses only supply name and category through the constructor, while
    /// inputs, outputs, solving and drawing all come from here.
    /// </summary>
    public abstract class DisplayMode : Attribute.Ameba_Component
    {
        /// <summary>
        /// Forwards the subclass's name and category; the nickname "Display", the description and
        /// the "Display Option" subcategory are fixed for every subclass.
        /// </summary>
        protected DisplayMode(string name, string category)
            : base(name, "Display", "Shows the results on the mesh", category, "Display Option") { }

        /// <summary>
        /// Starts as None (the default value 0) and is overwritten on each solve.
        /// DrawViewportMeshes reads it later to choose the legend title, so it must stay in step
        /// with the legend lists.
        /// </summary>
        private CalColorType colortype = new CalColorType();
        /// <summary>
        /// The numbers are what users type into the Result input, which is cast straight to this
        /// enum. Any other integer, such as 5, matches no display branch: the solve then outputs an
        /// empty mesh and sets no Results.
        /// </summary>
        public enum CalColorType
        {
            None = 0,
            Mises = 1,
            Principal = 10,
            Displacement_Uxyz = 20,
            Displacement_Ux = 21,
            Displacement_Uy = 22,
            Displacement_Uz = 23
        }
        /// <summary>
        /// Five static, settable stops of the gradient from lowest (MoreDark) to highest
        /// (MoreLight). Changing one affects the vertex colours and the legend of every instance on
        /// its next solve.
        /// </summary>
        public class MeshColor
        {
            public static Color MoreDark { get; set; } = System.Drawing.Color.Blue;
            public static Color Dark { get; set; } = System.Drawing.Color.Cyan;
            public static Color Demitint { get; set; } = System.Drawing.Color.FromArgb(0, 255, 0);
            public static Color Light { get; set; } = System.Drawing.Color.Yellow;
            public static Color MoreLight { get; set; } = System.Drawing.Color.Red;
        }
        /// <summary>
        /// Input order matters: SolveInstance reads odbData, Result and Factor by index 0 to 2, but
        /// reads Amplification by name. Factor has no default, so an unconnected Factor stops the
        /// solve before anything is output.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("odbData", "odbData", "Imported OdbData from StaticsSent.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Result", "R", "设定需要显示的结果", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Factor", "Factor", "Factor", GH_ParamAccess.item);
            pManager.AddNumberParameter("Amplification", "Amplification", "默认为0，表示不进行结果显示。用于后处理结果放大", GH_ParamAccess.item, 0);
        }
        /// <summary>
        /// Output 0 carries the mesh. Output 1 carries one value per vertex of the returned mesh,
        /// in vertex order, because the values are remapped when unused vertices are culled.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("DeformedMesh", "DeformedMesh", "经过缩放的模型", GH_ParamAccess.item);
            pManager.AddNumberParameter("Results", "Results", "返回对应经过缩放工况的结果值列表", GH_ParamAccess.list);
        }
        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// Any missing input makes the solve return without output. A negative Amplification raises
        /// a warning and also returns. After that, Factor decides between passing
        /// GlobalVariable.ExternalMesh through and reading result files from disk.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            MeshFile odbData = null;
            if (!DA.GetData(0, ref odbData))
            {
                return;
            }
            int colortype = 0;
            if (!DA.GetData(1, ref colortype))
            {
                return;
            }     
            // The raw integer is cast without range checking. An unlisted value such as 5 is kept
            // as-is and later falls through both switches.
            this.colortype = (CalColorType)colortype;

            double factor = 0;
            if (!DA.GetData(2, ref factor))
            {
                return;
            }
            double amplification = 0;
            // Read by name rather than index; the name must match the registered parameter name
            // exactly.
            if (!DA.GetData("Amplification", ref amplification))
            {
                return;
            }

            if (amplification < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "输出结果中不允许出现小于零的值");
                return;
            }

            // Both paths sit under the analyze_data folder named after the model, inside
            // odbData.Filepath. The result file name also appends the model name and the Factor
            // value, so each factor value maps to its own results file.
            string path = @"analyze_data\" + odbData.Modelname;
            string meshPath = odbData.Filepath + path + @"\output.msh";
            string resultPath = odbData.Filepath + path + @"\part1__OUT___S_MISES___S_MISES_.xml" + odbData.Modelname + String.Format("_{0}.txt", factor);

            // A zero Factor skips all file reading. Only the mesh output is set, and Results stays
            // empty.
            if (factor == 0)
            {
                DA.SetData(0, GlobalVariable.ExternalMesh);
            }
            else
            {
                // A missing results file throws from the StreamReader constructor here; nothing in
                // this method catches it.
                using (StreamReader sr = new StreamReader(resultPath))
                {
                    List<bool> valid_list = new List<bool>();
                    List<double> misesValues = new List<double>();
                    List<double> principalValues = new List<double>();
                    List<double> displacementValues = new List<double>();
                    List<double> uxValues = new List<double>();
                    List<double> uyValues = new List<double>();
                    List<double> uzValues = new List<double>();
                    string data = null;
                    // Discards everything up to and including the line that is exactly "static".
                    // If no such line exists, the reader reaches the end and every later read
                    // finds nothing.
                    while (!sr.EndOfStream)
                    {
                        data = sr.ReadLine();
                        if (data == "static")
                        {
                            break;
                        }
                    }
                    // Each line until "END STATIC" is one element flag, in the same order as the
                    // element entries in the mesh file. The builders index valid_list by that
                    // element count, so there must be at least as many flags as elements.
                    while (!sr.EndOfStream)
                    {
                        data = sr.ReadLine();
                        if (data == "END STATIC")//最后一行结束 
                        {
                            break;
                        }
                        // Only the exact text "0" marks an element as excluded. Any other line,
                        // including an empty one or "0.0", keeps the element.
                        if (data == "0")
                        {
                            valid_list.Add(false);
                        }
                        else
                        {
                            valid_list.Add(true);
                        }
                    }
                    // Stays an empty mesh when the Result value matches none of the inner cases,
                    // and that empty mesh is still sent to output 0.
                    Mesh ModelMesh = new Mesh();
                    switch (this.colortype)
                    {
                        case CalColorType.None://没有结果情况
                            Message = "Structure Elements, No Result";
                            // The None branch never reads the displacement block; it only needs
                            // the validity flags and the mesh file.
                            ModelMesh = cMeshDisplay_None(meshPath, valid_list);
                            sr.Close();
                            sr.Dispose();
                            break;
                        default:// 有结果情况
                            // Exactly one line after "END STATIC" must be "displacement".
                            // Otherwise no value rows are read, the lists stay empty and the
                            // builders fail when they index them.
                            data = sr.ReadLine();
                            if (data == "displacement")
                            {
                                while (!sr.EndOfStream)
                                {
                                    data = sr.ReadLine();
                                    if (data == "footer")//位移数据读取完成
                                    {
                                        break;
                                    }
                                    // Each row is read as comma-separated columns: Mises,
                                    // principal, then optional Ux, Uy, Uz. For example,
                                    // "12.5,-3.0" gives Mises 12.5 and principal -3.0 with zero
                                    // displacement.
                                    string[] subValues = data.Split(',');
                                    double misesValue;
                                    // TryParse reads the invariant decimal point.
                                    if (double.TryParse(subValues[0], NumberStyles.Float, CultureInfo.InvariantCulture, out misesValue))
                                    {
                                        misesValues.Add(misesValue);
                                    }
                                    double principalValue;
                                    if (double.TryParse(subValues[1], NumberStyles.Float, CultureInfo.InvariantCulture, out principalValue))
                                    {
                                        principalValues.Add(principalValue);
                                    }
                                    // Rows with more than two columns must have all five, since
                                    // columns 3 and 4 are indexed directly. Rows with only two
                                    // columns add zeros, so the three displacement lists stay the
                                    // same length as the stress lists.
                                    if (subValues.Length > 2)
                                    {
                                        double uxValue;
                                        if (double.TryParse(subValues[2], NumberStyles.Float, CultureInfo.InvariantCulture, out uxValue))
                                        {
                                            uxValues.Add(uxValue);
                                        }
                                        double uyValue;
                                        if (double.TryParse(subValues[3], NumberStyles.Float, CultureInfo.InvariantCulture, out uyValue))
                                        {
                                            uyValues.Add(uyValue);
                                        }
                                        double uzValue;
                                        if (double.TryParse(subValues[4], NumberStyles.Float, CultureInfo.InvariantCulture, out uzValue))
                                        {
                                            uzValues.Add(uzValue);
                                        }
                                    }
                                    else
                                    {
                                        uxValues.Add(0);
                                        uyValues.Add(0);
                                        uzValues.Add(0);
                                    }
                                }
                            }
                            // The reader is closed before the mesh is built because all result
                            // data is now held in the lists.
                            sr.Close();
                            sr.Dispose();
                            // Every branch sends the list the builder handed back through its ref
                            // parameter. That list holds one value per vertex after culling, not
                            // the raw per-node list read above.
                            switch (this.colortype)
                            {
                                case CalColorType.Mises:
                                    Message = "Structure Elements, Display_Mises";
                                    ModelMesh = cMeshDisplay_Mises(meshPath, valid_list, this.colortype, ref misesValues);
                                    DA.SetDataList(1, misesValues);
                                    break;
                                case CalColorType.Principal:
                                    Message = "Structure Elements, Display_Principal";
                                    // Principal values go through the same builder as Mises. The
                                    // builder tells them apart by colortype and colours by sign
                                    // instead of by gradient.
                                    ModelMesh = cMeshDisplay_Mises(meshPath, valid_list, this.colortype, ref principalValues);
                                    DA.SetDataList(1, principalValues);
                                    break;
                                case CalColorType.Displacement_Ux:
                                    Message = "Structure Elements, Display_Ux";
                                    // All four displacement modes share one builder, which both
                                    // offsets the vertices and picks the component to colour by.
                                    // The Results output holds the raw displacements, never
                                    // multiplied by amplification.
                                    ModelMesh = cMeshDisplay_Displacement(meshPath, valid_list, this.colortype, uxValues, uyValues, uzValues, ref displacementValues, amplification);
                                    DA.SetDataList(1, displacementValues);
                                    break;
                                case CalColorType.Displacement_Uy:
                                    Message = "Structure Elements, Display_Uy";
                                    ModelMesh = cMeshDisplay_Displacement(meshPath, valid_list, this.colortype, uxValues, uyValues, uzValues, ref displacementValues, amplification);
                                    DA.SetDataList(1, displacementValues);
                                    break;
                                case CalColorType.Displacement_Uz:
                                    Message = "Structure Elements, Display_Uz";
                                    ModelMesh = cMeshDisplay_Displacement(meshPath, valid_list, this.colortype, uxValues, uyValues, uzValues, ref displacementValues, amplification);
                                    DA.SetDataList(1, displacementValues);
                                    break;
                                case CalColorType.Displacement_Uxyz:
                                    Message = "Structure Elements, Display_Uxyz";
                                    ModelMesh = cMeshDisplay_Displacement(meshPath, valid_list, this.colortype, uxValues, uyValues, uzValues, ref displacementValues, amplification);
                                    DA.SetDataList(1, displacementValues);
                                    break;
                            }
                            break;
                    }
                    // Set after the switch so that every path, including an unmatched Result
                    // value, writes a mesh to output 0.
                    DA.SetData(0, ModelMesh);
                }
            }
        }
        /// <summary>
        /// Static, so toggling it on one component changes the preview of every instance. When
        /// true, DrawViewportMeshes skips the base mesh drawing and draws only the legend overlay.
        /// </summary>
        private static bool ShowAxis { get; set; }
        /// <summary>
        /// The menu item shows a check mark matching the shared ShowAxis value at the moment the
        /// menu opens.
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "ShowAxisWhenDisplay", new EventHandler(this.OnShowAxisClicked), true, DisplayMode.ShowAxis);
            base.AppendAdditionalMenuItems(menu);
        }
        /// <summary>
        /// Flips the shared flag.
        /// </summary>
        private void OnShowAxisClicked(object sender, EventArgs e)
        {
            if (DisplayMode.ShowAxis == false)
            {
                DisplayMode.ShowAxis = true;
            }

            else
            {
                DisplayMode.ShowAxis = false;
            }
            // The undo record is taken, then ExpireSolution(true) re-solves so the preview is
            // redrawn with the new flag.
            this.RecordUndoEvent("ShowAxisWhenDisplay");
            this.ExpireSolution(true);
        }
        protected override Bitmap Icon { get { return SolverIcons.IconResources.Display; } }
        public override Bitmap Icon_64x64 => SolverIcons.IconResources.GetDisplayModeBitmap64();
        private readonly string url_Zh = @"https://help.example/zh/display-mode";
        /// <summary>
        /// Both help properties return fixed per-language addresses held in readonly fields.
        /// </summary>
        protected override string HelpPath_zh => url_Zh;
        private readonly string url_En = @"https://help.example/en/display-mode";
        protected override string HelpPath_en => url_En;
        /// <summary>
        /// Reads the mesh file without filtering by element flags. dimension receives the NodeNumber
        /// attribute (Entity in mesh.xml as Createxml writes it): 2 gives planar triangles, 3 gives tetrahedra reduced to their surface, and
        /// any other value leaves the mesh empty. verticesIndex maps each distinct node position to the
        /// file index of its first occurrence. elementCenters maps each element centroid to the index of the
        /// first element with that centroid.
        /// </summary>
        internal static Mesh LoadMeshAndFaceCenters(string Path, out int dimension, out Dictionary<Point3d, int> verticesIndex, out Dictionary<Point3d, int> elementCenters)
        {
            dimension = 0;
            elementCenters = new Dictionary<Point3d, int>();
            verticesIndex = new Dictionary<Point3d, int>();
            Mesh Mesh = new Rhino.Geometry.Mesh();
            // Keyed by a face's sorted vertex indices, so faces shared by two tetrahedra gather
            // under one key. Only keys holding a single face become surface faces after reading.
            Dictionary<string, List<MeshFace>> Dict = new Dictionary<string, List<MeshFace>>();

            using (XmlReader xmlReader = XmlReader.Create(Path))
            {
                while (xmlReader.Read())
                {
                    // Accepts either root name, so both layouts of the file are read. A file with
                    // neither root leaves dimension at 0 and returns an empty mesh.
                    if (xmlReader.NodeType == XmlNodeType.Element && (xmlReader.Name == "anbaqus" || xmlReader.Name == "mesh"))
                    {
                        // If the root element has neither NodeNumber nor Entity, Attr returns null
                        // and int.Parse throws.
                        dimension = int.Parse(Attr(xmlReader, "NodeNumber", "Entity"));
                        break;
                    }
                }
                // Both counters count file entries, not unique positions. Element indices
                // therefore match the order of the validity flags, and node indices match face
                // references.
                int elementIndex = 0;
                int nodeIndex = 0;
                if (dimension == 2)
                {
                    while (xmlReader.Read())
                    {
                        //Vertices
                        if (xmlReader.Name == "node" || xmlReader.Name == "Child")
                        {
                            // Name is tested without checking NodeType, so node and element
                            // entries must be empty elements. A closing tag with the same name
                            // would reach this point with no attributes. Coordinates are read with
                            // the invariant decimal point, as Createxml copies them from the mesher.
                            double x = double.Parse(Attr(xmlReader, "x", "X"), CultureInfo.InvariantCulture);
                            double y = double.Parse(Attr(xmlReader, "y", "Y"), CultureInfo.InvariantCulture);
                            Point3d p = new Point3d(x, y, 0);
                            // Point3d keys compare exactly, so nodes that differ only in the last
                            // digit count as distinct. Every node is added, so elements find their
                            // nodes by file index even when a position repeats.
                            Mesh.Vertices.Add(p);
                            if (verticesIndex.Keys.Contains(p) == false)
                            {
                                verticesIndex.Add(p, nodeIndex);
                            }
                            nodeIndex++;
                        }
                        //Faces
                        else if (xmlReader.Name == "element" || xmlReader.Name == "triangle")
                        {
                            // Indices refer to the order in which nodes appeared in the file. A
                            // node must come before any element that uses it, or the Vertices
                            // lookup below fails.
                            int A = int.Parse(Attr(xmlReader, "n1", "V0"));
                            int B = int.Parse(Attr(xmlReader, "n2", "V1"));
                            int C = int.Parse(Attr(xmlReader, "n3", "V2"));

                            Mesh.Faces.AddFace(A, B, C);

                            Rhino.Geometry.Point3d pa = Mesh.Vertices[A];
                            Rhino.Geometry.Point3d pb = Mesh.Vertices[B];
                            Rhino.Geometry.Point3d pc = Mesh.Vertices[C];
                            // Example: vertices (0,0,0), (3,0,0) and (0,3,0) give the centroid
                            // (1,1,0). When two triangles share a centroid exactly, only the first
                            // one's index is kept.
                            Point3d point = new Point3d((pa.X + pb.X + pc.X) / 3, (pa.Y + pb.Y + pc.Y) / 3, (pa.Z + pb.Z + pc.Z) / 3);
                            if (elementCenters.Keys.Contains(point) == false)
                            {
                                elementCenters.Add(point, elementIndex);
                            }
                            elementIndex++;
                        }
                    }
                }
                else if (dimension == 3)
                {
                    while (xmlReader.Read())
                    {
                        //Vertices
                        if (xmlReader.Name == "node" || xmlReader.Name == "Child")
                        {
                            double x = double.Parse(Attr(xmlReader, "x", "X"), CultureInfo.InvariantCulture);
                            double y = double.Parse(Attr(xmlReader, "y", "Y"), CultureInfo.InvariantCulture);
                            double z = double.Parse(Attr(xmlReader, "z", "Z"), CultureInfo.InvariantCulture);
                            Point3d p = new Point3d(x, y, z);
                            Mesh.Vertices.Add(p);
                            if (verticesIndex.Keys.Contains(p) == false)
                            {
                                verticesIndex.Add(p, nodeIndex);
                            }
                            nodeIndex++;
                        }
                        //Faces
                        else if (xmlReader.Name == "element" || xmlReader.Name == "tetrahedron")
                        {
                            int A = int.Parse(Attr(xmlReader, "n1", "V0"));
                            int B = int.Parse(Attr(xmlReader, "n2", "V1"));
                            int C = int.Parse(Attr(xmlReader, "n3", "V2"));
                            int D = int.Parse(Attr(xmlReader, "n4", "V3"));

                            // Node lookups happen before faces are built, so all four nodes must
                            // already be in Mesh.Vertices.
                            Rhino.Geometry.Point3d pa = Mesh.Vertices[A];
                            Rhino.Geometry.Point3d pb = Mesh.Vertices[B];
                            Rhino.Geometry.Point3d pc = Mesh.Vertices[C];
                            Rhino.Geometry.Point3d pd = Mesh.Vertices[D];

                            // Example: a tetrahedron at (0,0,0), (4,0,0), (0,4,0), (0,0,4) has
                            // centroid (1,1,1).
                            Point3d point = new Point3d((pa.X + pb.X + pc.X + pd.X) / 4, (pa.Y + pb.Y + pc.Y + pd.Y) / 4, (pa.Z + pb.Z + pc.Z + pd.Z) / 4);
                            if (elementCenters.Keys.Contains(point) == false)
                            {
                                elementCenters.Add(point, elementIndex);
                            }
                            elementIndex++;
                            //Create Tetrahedron
                            MeshFace[] meshFaces = new MeshFace[4] { new MeshFace(A, C, B), new MeshFace(A, B, D), new MeshFace(A, D, C), new MeshFace(B, C, D) };

                            //add to Dictionary
                            foreach (MeshFace meshFace in meshFaces)
                            {
                                // Two tetrahedra sharing a face list it with opposite windings,
                                // such as (1,3,2) and (1,2,3). Both become the key "1,2,3", so
                                // they collide here.
                                string str = Round_S(meshFace);
                                if (Dict.ContainsKey(str) == false)
                                {
                                    List<MeshFace> LD = new List<MeshFace>();
                                    LD.Add(meshFace);
                                    Dict.Add(str, LD);
                                }
                                else
                                {
                                    Dict[str].Add(meshFace);
                                }
                            }
                        }
                    }
                }
                xmlReader.Close();
                xmlReader.Dispose();
            }
            // A key seen once is a boundary face and is kept. A key seen twice is an interior face
            // between two tetrahedra and is dropped. In 2D the dictionary stays empty and this
            // loop adds nothing.
            foreach (KeyValuePair<string, List<MeshFace>> dictionaryEntry in Dict)
            {
                if (dictionaryEntry.Value.Count < 2)
                {
                    Mesh.Faces.AddFace(dictionaryEntry.Value[0]);
                }
            }
            // Vertices are not culled here, so interior nodes remain and vertex indices still
            // equal file node indices for callers using verticesIndex.
            return Mesh;
        }

        // mesh.xml, as Createxml writes it, names the same data mesh[Entity], Child[X,Y,Z] and triangle|tetrahedron[V0..V3].
        static string Attr(XmlReader r, string name, string other) => r.GetAttribute(name) ?? r.GetAttribute(other);

        /// <summary>
        /// Maps val onto four equal bands of the 0..1 ratio, each blending two adjacent MeshColor
        /// stops. Example: val 7 with range 0..10 gives ratio 0.7, which blends Demitint to Light
        /// at 0.8 and returns (204,255,0).
        /// </summary>
        private Color GetGradientColor(double val, double min, double max)
        {
            double ratio = 0d;
            // When max equals min, the ratio stays 0, so every vertex gets MoreDark instead of
            // dividing by zero.
            if (Math.Abs(min - max) > 1E-16)
            {
                ratio = (val - min) / (max - min);
            }

            // A ratio above 1 still lands in this band; InterpolateColor then clamps it to the top
            // stop, MoreLight.
            if (ratio >= 0.75)
            {
                return InterpolateColor(ratio, 0.75, 1,MeshColor.Light,MeshColor.MoreLight);
            }
            else if (ratio < 0.75 && ratio >= 0.5)
            {
                return InterpolateColor(ratio, 0.5, 0.75, MeshColor.Demitint, MeshColor.Light);
            }
            else if (ratio < 0.5 && ratio >= 0.25)
            {
                return InterpolateColor(ratio, 0.25, 0.5, MeshColor.Dark, MeshColor.Demitint);
            }
            else
            {
                return InterpolateColor(ratio, 0, 0.25, MeshColor.MoreDark, MeshColor.Dark);
            }

        }
        /// <summary>
        /// Three fixed colours by sign only, matching the three swatches of the Principal legend:
        /// positive is red, negative is blue, and exactly zero is purple.
        /// </summary>
        private static Color GetSignColor(double e)
        {
            if (e > 0)
            { return Color.Red; }
            else if (e < 0)
            { return Color.Blue; }
            else
            { return Color.FromArgb(190, 0, 210); }
        }

        //导入MeshXML，仅保留valid_list为true的单元
        private static Mesh cMeshDisplay_None(string path, IList<bool> valid_list)
        {
            // Reads only the "anbaqus", "node" and "element" names, not the alternate names
            // LoadMeshAndFaceCenters accepts. It returns geometry without colours: valid triangles
            // as-is in 2D, and only the outer faces of valid tetrahedra in 3D.
            Mesh ModelMesh = new Mesh();
            int Number = 0;
            Dictionary<string, List<MeshFace>> Dict = new Dictionary<string, List<MeshFace>>();
            using (XmlReader xmlReader = XmlReader.Create(path))
            {
                //找到元素
                while (xmlReader.Read())
                {
                    // Any other root name leaves Number at 0, so neither branch runs and the mesh
                    // comes back empty.
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "anbaqus")
                    {
                        Number = int.Parse(xmlReader.GetAttribute("NodeNumber"));
                        break;
                    }
                }
                int element = 0;
                int ModelVertexNum = 0;
                if (Number == 2)
                {
                    //2D Facets
                    while (xmlReader.Read())
                    {
                        //Vertices
                        if (xmlReader.Name == "node")
                        {
                            ModelMesh.Vertices.Add(double.Parse(xmlReader.GetAttribute("x"), CultureInfo.InvariantCulture),
                                double.Parse(xmlReader.GetAttribute("y"), CultureInfo.InvariantCulture),
                                0);

                            ModelVertexNum++;
                        }
                        //Faces
                        else if (xmlReader.Name == "element")
                        {
                            // The element counter increases whether or not the element is kept, so
                            // flags line up with file order. A results file with fewer flags than
                            // elements throws here.
                            if (valid_list[element])
                            {
                                int A = int.Parse(xmlReader.GetAttribute("n1"));
                                int B = int.Parse(xmlReader.GetAttribute("n2"));
                                int C = int.Parse(xmlReader.GetAttribute("n3"));

                                ModelMesh.Faces.AddFace(A, B, C);
                            }
                            element++;
                        }
                    }
                }
                //开始3D
                else if (Number == 3)
                {
                    //3D Tet
                    while (xmlReader.Read())
                    {
                        //Vertices
                        if (xmlReader.Name == "node")
                        {
                            ModelMesh.Vertices.Add(double.Parse(xmlReader.GetAttribute("x"), CultureInfo.InvariantCulture),
                                double.Parse(xmlReader.GetAttribute("y"), CultureInfo.InvariantCulture),
                                double.Parse(xmlReader.GetAttribute("z"), CultureInfo.InvariantCulture));

                            ModelVertexNum++;
                        }
                        //Faces
                        else if (xmlReader.Name == "element")
                        {
                            // Tetrahedra marked invalid add none of their faces. Faces they shared
                            // with valid neighbours then appear only once and show up as exposed
                            // surfaces.
                            if (valid_list[element])
                            {
                                int A = int.Parse(xmlReader.GetAttribute("n1"));
                                int B = int.Parse(xmlReader.GetAttribute("n2"));
                                int C = int.Parse(xmlReader.GetAttribute("n3"));
                                int D = int.Parse(xmlReader.GetAttribute("n4"));

                                //Create Tetrahedron
                                MeshFace[] meshFaces = new MeshFace[4] { new MeshFace(A, C, B), new MeshFace(A, B, D), new MeshFace(A, D, C), new MeshFace(B, C, D) };

                                //add to Dictionary
                                foreach (MeshFace meshFace in meshFaces)
                                {
                                    string str = Round_S(meshFace);
                                    if (Dict.ContainsKey(str) == false)
                                    {
                                        List<MeshFace> LD = new List<MeshFace>();
                                        LD.Add(meshFace);
                                        Dict.Add(str, LD);
                                    }
                                    else
                                    {
                                        Dict[str].Add(meshFace);
                                    }
                                }
                            }
                            element++;
                        }
                    }
                }
                xmlReader.Close();
                xmlReader.Dispose();
            }

            // The kept faces form the outer surface of the remaining valid elements, not of the
            // original body.
            foreach (KeyValuePair<string, List<MeshFace>> dictionaryEntry in Dict)
            {
                if (dictionaryEntry.Value.Count < 2)
                {
                    ModelMesh.Faces.AddFace(dictionaryEntry.Value[0]);
                }
            }

            // Removes nodes that only interior or excluded elements used, renumbering the
            // remaining vertices.
            ModelMesh.Vertices.CullUnused();
            // Clearing the shared legend lists makes DrawViewportMeshes draw no legend, because it
            // only draws when colorSwatches has entries.
            colorSwatches.Clear();
            scaleLabels.Clear();
            return ModelMesh;
        }
        //导入MeshXML计算力学值
        private Mesh cMeshDisplay_Mises(string path, IList<bool> valid_list, CalColorType colortype, ref List<double> calValues)
        {
            // Builds the same valid-element geometry as the None path, then colours each vertex
            // from calValues. calValues must be indexed by file node index and hold at least one
            // value per node. On return it holds one value per surviving vertex.
            Mesh ModelMesh = new Mesh();
            int Number = 0;
            Dictionary<string, List<MeshFace>> Dict = new Dictionary<string, List<MeshFace>>();
            using (XmlReader xmlReader = XmlReader.Create(path))
            {
                //找到元素
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "anbaqus")
                    {
                        Number = int.Parse(xmlReader.GetAttribute("NodeNumber"));
                        break;
                    }
                }
                int element = 0;
                if (Number == 2)
                {
                    //2D Facets
                    while (xmlReader.Read())
                    {
                        //Vertices
                        if (xmlReader.Name == "node")
                        {
                            ModelMesh.Vertices.Add(double.Parse(xmlReader.GetAttribute("x"), CultureInfo.InvariantCulture),
                                double.Parse(xmlReader.GetAttribute("y"), CultureInfo.InvariantCulture),
                                0);
                        }
                        //Faces
                        else if (xmlReader.Name == "element")
                        {
                            if (valid_list[element])
                            {
                                int A = int.Parse(xmlReader.GetAttribute("n1"));
                                int B = int.Parse(xmlReader.GetAttribute("n2"));
                                int C = int.Parse(xmlReader.GetAttribute("n3"));

                                double Z = (calValues[A] + calValues[B] + calValues[C]) / 3;

                                ModelMesh.Faces.AddFace(A, B, C);
                            }
                            element++;
                        }
                    }
                }
                //开始3D
                else if (Number == 3)
                {
                    //3D Tet
                    while (xmlReader.Read())
                    {
                        //Vertices
                        if (xmlReader.Name == "node")
                        {
                            ModelMesh.Vertices.Add(double.Parse(xmlReader.GetAttribute("x"), CultureInfo.InvariantCulture),
                                double.Parse(xmlReader.GetAttribute("y"), CultureInfo.InvariantCulture),
                                double.Parse(xmlReader.GetAttribute("z"), CultureInfo.InvariantCulture));
                        }
                        //Faces
                        else if (xmlReader.Name == "element")
                        {
                            if (valid_list[element])
                            {
                                int A = int.Parse(xmlReader.GetAttribute("n1"));
                                int B = int.Parse(xmlReader.GetAttribute("n2"));
                                int C = int.Parse(xmlReader.GetAttribute("n3"));
                                int D = int.Parse(xmlReader.GetAttribute("n4"));

                                double Z = (calValues[A] + calValues[B] + calValues[C] + calValues[D]) / 4;

                                //Create Tetrahedron
                                MeshFace[] meshFaces = new MeshFace[4] { new MeshFace(A, C, B), new MeshFace(A, B, D), new MeshFace(A, D, C), new MeshFace(B, C, D) };

                                //add to Dictionary
                                foreach (MeshFace meshFace in meshFaces)
                                {
                                    string str = Round_S(meshFace);
                                    if (Dict.ContainsKey(str) == false)
                                    {
                                        List<MeshFace> LD = new List<MeshFace>();
                                        LD.Add(meshFace);
                                        Dict.Add(str, LD);
                                    }
                                    else
                                    {
                                        Dict[str].Add(meshFace);
                                    }
                                }
                            }
                            element++;
                        }
                    }
                }
                xmlReader.Close();
                xmlReader.Dispose();
            }
            //添加面
            foreach (KeyValuePair<string, List<MeshFace>> dictionaryEntry in Dict)
            {
                if (dictionaryEntry.Value.Count < 2)
                {
                    ModelMesh.Faces.AddFace(dictionaryEntry.Value[0]);
                }
            }
            //清空之前产生的未使用点并计算最大最小值
            DeleteUselessData(ref ModelMesh, ref calValues, out double max, out double min);

            //产生颜色细划分
            if (calValues != null)
            {
                // Colour pass: the values have already been remapped to surviving vertices, and
                // max and min are taken over those vertices only. Values on removed interior nodes
                // therefore do not stretch the scale.
                if (colortype == CalColorType.Mises)
                {
                    //绘图原始数据列表清空
                    colorSwatches.Clear();
                    scaleLabels.Clear();

                    // Listed from highest to lowest value so the legend reads top-down. Four pairs
                    // times five steps plus the final stop make 21 swatches.
                    Color[] standardcolor = new Color[5] { MeshColor.MoreLight, MeshColor.Light, MeshColor.Demitint, MeshColor.Dark, MeshColor.MoreDark };
                    double[] standard1 = new double[5] { 0, 0.2, 0.4, 0.6, 0.8 }; //输入窗口产生的标准
                    for (int i = 0; i < standardcolor.Length - 1; i++)
                    {
                        for (int j = 0; j < standard1.Length; j++)
                        {
                            // Each swatch is 15 px tall and stacks below the previous one using
                            // the running count. The column starts 14 px lower under Rhino 6.
                            colorSwatches.Add(new ColorSwatch(new Rectangle(70, (Rhino.RhinoApp.ExeVersion == 6 ? 84 : 70) + colorSwatches.Count * 15, 55, 15), InterpolateColor(standard1[j], 0, 1, standardcolor[i], standardcolor[i + 1])));
                        }
                    }
                    // Closes the column with the pure MoreDark stop, because the loop above never
                    // reaches the end of the last pair.
                    colorSwatches.Add(new ColorSwatch(new Rectangle(70, (Rhino.RhinoApp.ExeVersion == 6 ? 84 : 70) + colorSwatches.Count * 15, 55, 15), standardcolor[standardcolor.Length - 1]));

                    //文字部分
                    int value_number = colorSwatches.Count + 1;
                    // value_number is one more than the swatch count, giving 22 labels on a 15 px
                    // pitch from y = 77, evenly from max to min. Example: max 10 and min 0
                    // give a step of 10/21, so the second label reads 9.524.
                    double value_apart = (max - min) / (value_number - 1);
                    // The labels start at y = 77 and step by 15 px, so each label sits on the
                    // boundary between two swatches.
                    scaleLabels.Add(new ScaleLabel(new Point2d(140, 77), max.ToString("f3")));
                    for (int i = 1; i < value_number; i++)
                    {
                        if (i != value_number - 1)
                        {
                            scaleLabels.Add(new ScaleLabel(new Point2d(140, 77 + i * 15), (max - i * value_apart).ToString("f3")));
                        }
                        else
                        {
                            // The last label prints min directly, so rounding in the repeated
                            // subtraction cannot move the bottom value.
                            scaleLabels.Add(new ScaleLabel(new Point2d(140, 77 + i * 15), min.ToString("f3")));
                        }
                    }

                    //开始赋颜色
                    for (int i = 0; i < calValues.Count; i++)
                    {
                        // VertexColors already has one entry per vertex, left by
                        // DeleteUselessData, so the loop overwrites those placeholder entries with
                        // real colours.
                        ModelMesh.VertexColors[i] = GetGradientColor(calValues[i], min, max);
                    }
                }
                else if (colortype == CalColorType.Principal)//最大主应力显示
                {
                    //绘图原始数据列表清空
                    colorSwatches.Clear();
                    scaleLabels.Clear();
                    // The Principal legend shows sign only, so there are three swatches and no
                    // numeric scale. Its fixed label positions line up with swatches starting at y
                    // = 84.
                    Color[] standardcolor = new Color[3] { Color.Red, Color.FromArgb(190, 0, 210), Color.Blue };//色彩标准 红紫蓝
                    for (int i = 0; i < standardcolor.Length; i++)
                    {
                        colorSwatches.Add(new ColorSwatch(new Rectangle(70, (Rhino.RhinoApp.ExeVersion == 6 ? 84 : 70) + i * 15, 55, 15), standardcolor[i]));
                    }
                    // Three swatches is also how DrawViewportMeshes recognises this legend and
                    // picks its smaller panel and title.
                    scaleLabels.Add(new ScaleLabel(new Point2d(140, 84), "+"));
                    scaleLabels.Add(new ScaleLabel(new Point2d(140, 99), "0"));
                    scaleLabels.Add(new ScaleLabel(new Point2d(140, 114), "-"));

                    //开始赋颜色
                    for (int i = 0; i < calValues.Count; i++)
                    {
                        ModelMesh.VertexColors[i] = GetSignColor(calValues[i]);
                    }
                }
            }
            return ModelMesh;
        }
        /// <summary>
        /// Each vertex is moved by amplification times the chosen displacement component before
        /// faces are built. Example: node (1,2,0) in Uz mode with uz 0.004 and amplification 100
        /// lands at (1,2,0.4). With amplification 0 the mesh is undeformed.
        /// </summary>
        private Mesh cMeshDisplay_Displacement(string path, IList<bool> valid_list, CalColorType colortype, List<double> ux, List<double> uy, List<double> uz, ref List<double> calValues, double amplification)
        {
            Mesh ModelMesh = new Mesh();
            Point3d p;
            // Starts at zero and is replaced per node only in the four displacement modes.
            Point3d amp = new Point3d(0, 0, 0);
            int Number = 0;
            Dictionary<string, List<MeshFace>> Dict = new Dictionary<string, List<MeshFace>>();
            using (XmlReader xmlReader = XmlReader.Create(path))
            {
                //找到元素
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "anbaqus")
                    {
                        Number = int.Parse(xmlReader.GetAttribute("NodeNumber"));
                        break;
                    }
                }
                int element = 0;
                int ModelVertexNum = 0;
                if (Number == 2)
                {
                    //2D Facets
                    while (xmlReader.Read())
                    {
                        //Vertices
                        if (xmlReader.Name == "node")
                        {
                            p = new Point3d(double.Parse(xmlReader.GetAttribute("x"), CultureInfo.InvariantCulture), double.Parse(xmlReader.GetAttribute("y"), CultureInfo.InvariantCulture), 0);
                            // ux, uy and uz are indexed by node order in the mesh file. The
                            // displacement rows must therefore follow the node order, with at
                            // least one row per node.
                            if (colortype == CalColorType.Displacement_Ux) { amp = new Point3d(amplification * ux[ModelVertexNum], 0, 0); }
                            if (colortype == CalColorType.Displacement_Uy) { amp = new Point3d(0, amplification * uy[ModelVertexNum], 0); }
                            if (colortype == CalColorType.Displacement_Uz) { amp = new Point3d(0, 0, amplification * uz[ModelVertexNum]); }
                            if (colortype == CalColorType.Displacement_Uxyz) { amp = new Point3d(amplification * ux[ModelVertexNum], amplification * uy[ModelVertexNum], amplification * uz[ModelVertexNum]); }
                            ModelMesh.Vertices.Add(p + amp);
                            ModelVertexNum++;
                        }
                        //Faces
                        else if (xmlReader.Name == "element")
                        {
                            if (valid_list[element])
                            {
                                int A = int.Parse(xmlReader.GetAttribute("n1"));
                                int B = int.Parse(xmlReader.GetAttribute("n2"));
                                int C = int.Parse(xmlReader.GetAttribute("n3"));

                                ModelMesh.Faces.AddFace(A, B, C);
                            }
                            element++;
                        }
                    }
                }
                //开始3D
                else if (Number == 3)
                {
                    //3D Tet
                    while (xmlReader.Read())
                    {
                        //Vertices
                        if (xmlReader.Name == "node")
                        {
                            p = new Point3d(double.Parse(xmlReader.GetAttribute("x"), CultureInfo.InvariantCulture), double.Parse(xmlReader.GetAttribute("y"), CultureInfo.InvariantCulture), double.Parse(xmlReader.GetAttribute("z"), CultureInfo.InvariantCulture));
                            //此处加入放大操作

                            if (colortype == CalColorType.Displacement_Ux) { amp = new Point3d(amplification * ux[ModelVertexNum], 0, 0); }
                            if (colortype == CalColorType.Displacement_Uy) { amp = new Point3d(0, amplification * uy[ModelVertexNum], 0); }
                            if (colortype == CalColorType.Displacement_Uz) { amp = new Point3d(0, 0, amplification * uz[ModelVertexNum]); }
                            if (colortype == CalColorType.Displacement_Uxyz) { amp = new Point3d(amplification * ux[ModelVertexNum], amplification * uy[ModelVertexNum], amplification * uz[ModelVertexNum]); }
                            // The same offset rule as in the planar branch, now with a real z
                            // coordinate. Faces still use file node indices, so the deformed
                            // vertices keep their connectivity.
                            ModelMesh.Vertices.Add(p + amp);
                            ModelVertexNum++;
                        }
                        //Faces
                        else if (xmlReader.Name == "element")
                        {
                            if (valid_list[element])
                            {
                                int A = int.Parse(xmlReader.GetAttribute("n1"));
                                int B = int.Parse(xmlReader.GetAttribute("n2"));
                                int C = int.Parse(xmlReader.GetAttribute("n3"));
                                int D = int.Parse(xmlReader.GetAttribute("n4"));

                                //Create Tetrahedron
                                MeshFace[] meshFaces = new MeshFace[4] { new MeshFace(A, C, B), new MeshFace(A, B, D), new MeshFace(A, D, C), new MeshFace(B, C, D) };

                                //add to Dictionary
                                foreach (MeshFace meshFace in meshFaces)
                                {
                                    string str = Round_S(meshFace);
                                    if (Dict.ContainsKey(str) == false)
                                    {
                                        List<MeshFace> LD = new List<MeshFace>();
                                        LD.Add(meshFace);
                                        Dict.Add(str, LD);
                                    }
                                    else
                                    {
                                        Dict[str].Add(meshFace);
                                    }
                                }
                            }
                            element++;
                        }
                    }
                }
                xmlReader.Close();
                xmlReader.Dispose();
            }
            //添加面
            foreach (KeyValuePair<string, List<MeshFace>> dictionaryEntry in Dict)
            {
                if (dictionaryEntry.Value.Count < 2)
                {
                    ModelMesh.Faces.AddFace(dictionaryEntry.Value[0]);
                }
            }

            //位移数据直接计算导出
            if (colortype == CalColorType.Displacement_Ux)
            {
                // calValues now points at the ux list itself. DeleteUselessData then replaces it
                // with a new list, so the caller's ux list is not reordered.
                calValues = ux;
            }
            else if (colortype == CalColorType.Displacement_Uy)
            {
                calValues = uy;
            }
            else if (colortype == CalColorType.Displacement_Uz)
            {
                calValues = uz;
            }
            else if (colortype == CalColorType.Displacement_Uxyz)
            {
                // Uxyz colours by total displacement length. Example: (3,4,0) gives 5.
                calValues = ToMagnitudes(ux, uy, uz);
            }

            //清空之前产生的未使用点并计算最大最小值
            DeleteUselessData(ref ModelMesh, ref calValues, out double max, out double min);
            // Same legend layout and gradient as the Mises path: 21 swatches and 22 labels from
            // max down to min.
            if (calValues != null)
            {
                //绘图原始数据列表清空
                colorSwatches.Clear();
                scaleLabels.Clear();

                Color[] standardcolor = new Color[5] { MeshColor.MoreLight, MeshColor.Light, MeshColor.Demitint, MeshColor.Dark, MeshColor.MoreDark };
                double[] standard1 = new double[5] { 0, 0.2, 0.4, 0.6, 0.8 }; //输入窗口产生的标准
                for (int i = 0; i < standardcolor.Length - 1; i++)
                {
                    for (int j = 0; j < standard1.Length; j++)
                    {
                        colorSwatches.Add(new ColorSwatch(new Rectangle(70, (Rhino.RhinoApp.ExeVersion == 6 ? 84 : 70) + colorSwatches.Count * 15, 55, 15), InterpolateColor(standard1[j], 0, 1, standardcolor[i], standardcolor[i + 1])));
                    }
                }
                colorSwatches.Add(new ColorSwatch(new Rectangle(70, (Rhino.RhinoApp.ExeVersion == 6 ? 84 : 70) + colorSwatches.Count * 15, 55, 15), standardcolor[standardcolor.Length - 1]));

                //文字部分
                int value_number = colorSwatches.Count + 1;
                double value_apart = (max - min) / (value_number - 1);
                scaleLabels.Add(new ScaleLabel(new Point2d(140, 77), max.ToString("f3")));
                for (int i = 1; i < value_number; i++)
                {
                    if (i != value_number - 1)
                    {
                        scaleLabels.Add(new ScaleLabel(new Point2d(140, 77 + i * 15), (max - i * value_apart).ToString("f3")));
                    }
                    else
                    {
                        scaleLabels.Add(new ScaleLabel(new Point2d(140, 77 + i * 15), min.ToString("f3")));
                    }
                }

                //开始赋颜色
                for (int i = 0; i < calValues.Count; i++)
                {
                    // Colours use the raw displacement values, so the amplification factor changes
                    // the shape but not the colours or the labels.
                    ModelMesh.VertexColors[i] = GetGradientColor(calValues[i], min, max);
                }
            }
            return ModelMesh;
        }
        //绘制细化颜色
        internal static List<ColorSwatch> colorSwatches = new List<ColorSwatch>();
        /// <summary>
        /// The legend data is static, so it is shared by every instance. Builders clear and refill
        /// both lists on each solve, and DrawViewportMeshes reads them without knowing which
        /// component filled them.
        /// </summary>
        internal static List<ScaleLabel> scaleLabels = new List<ScaleLabel>();

        /// <summary>
        /// Draws the base preview unless ShowAxis is set, then overlays the legend panel in screen
        /// coordinates. The legend is drawn only when this component's first input has data and the
        /// shared swatch list is non-empty.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            try
            {
                if (DisplayMode.ShowAxis == false)
                {
                    base.DrawViewportMeshes(args);
                }
                // AlwaysInFront keeps the 2D legend above model geometry. The Neutral reset at the
                // end returns later drawing to normal depth testing.
                args.Display.DepthMode = Rhino.Display.DepthMode.AlwaysInFront;
                if (base.Params.Input[0].VolatileDataCount != 0)
                {
                    if (colorSwatches.Any())
                    {
                        // Three swatches means the Principal legend, which gets a short panel and
                        // its own title. Any other count gets the tall panel, titled from the
                        // colortype field.
                        if (colorSwatches.Count == 3)
                        {
                            args.Display.Draw2dRectangle(new Rectangle(45, (Rhino.RhinoApp.ExeVersion == 6 ? 39 : 25), 190, 105), Color.Transparent, 0, Color.FromArgb(150, 255, 255, 255));
                            args.Display.Draw2dText("Structure Elements, Display_Principal", Color.Black, new Point2d(70, 50), false, 16, "Microsoft Sans Serif");
                        }
                        else
                        {
                            // With none of the listed types set, such as a Principal field value
                            // with a 21-swatch legend from another instance, the tall panel is
                            // drawn without a title.
                            args.Display.Draw2dRectangle(new Rectangle(45, (Rhino.RhinoApp.ExeVersion == 6 ? 39 : 25), 190, 380), Color.Transparent, 0, Color.FromArgb(150, 255, 255, 255));
                            //结果类型的Display
                            if (colortype == CalColorType.Mises)
                            {
                                args.Display.Draw2dText("Structure Elements, Display_Mises", Color.Black, new Point2d(70, 50), false, 16, "Microsoft Sans Serif");
                            }
                            if (colortype == CalColorType.Displacement_Ux)
                            {
                                args.Display.Draw2dText("Structure Elements, Display_Ux", Color.Black, new Point2d(70, 50), false, 16, "Microsoft Sans Serif");
                            }
                            if (colortype == CalColorType.Displacement_Uy)
                            {
                                args.Display.Draw2dText("Structure Elements, Display_Uy", Color.Black, new Point2d(70, 50), false, 16, "Microsoft Sans Serif");
                            }
                            if (colortype == CalColorType.Displacement_Uz)
                            {
                                args.Display.Draw2dText("Structure Elements, Display_Uz", Color.Black, new Point2d(70, 50), false, 16, "Microsoft Sans Serif");
                            }
                            if (colortype == CalColorType.Displacement_Uxyz)
                            {
                                args.Display.Draw2dText("Structure Elements, Display_Uxyz", Color.Black, new Point2d(70, 50), false, 16, "Microsoft Sans Serif");
                            }
                        }


                        //绘制细划分块
                        foreach (ColorSwatch p in colorSwatches)
                        {
                            // Each swatch is filled with its colour and outlined in black 2 px.
                            args.Display.Draw2dRectangle(p.bounds, Color.Black, 2, p.fillColor);
                        }
                        foreach (ScaleLabel p in scaleLabels)
                        {
                            args.Display.Draw2dText(p.text, Color.Black, p.location, false, 14, "Microsoft Sans Serif");
                        }
                    }
                }
                args.Display.DepthMode = Rhino.Display.DepthMode.Neutral;
            }
            catch (Exception)
            {
                // Any exception while drawing the overlay falls back to the base preview alone.
                base.DrawViewportMeshes(args);
            }

        }

        /// <summary>
        /// Drops vertices that no face uses and reorders values to match the survivors. It tags
        /// each vertex with its own index packed into a colour, culls, then reads each survivor's
        /// tag back. Example: vertex 300 becomes Color.FromArgb(300), and ToArgb returns 300, which
        /// picks values[300]. An empty mesh makes Max throw.
        /// </summary>
        public void DeleteUselessData(ref Mesh mesh, ref List<double> values, out double max, out double min)
        {
            List<double> new_List = new List<double>();
            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                // Add appends, so the mesh must enter with no vertex colours; otherwise the tags
                // would not line up with vertex indices.
                mesh.VertexColors.Add(Color.FromArgb(i));
            }
            // The remap relies on CullUnused removing each culled vertex's colour along with it,
            // so the surviving tags keep their original indices.
            mesh.Vertices.CullUnused();
            for (int i = 0; i < mesh.VertexColors.Count; i++)
            {
                new_List.Add(values[mesh.VertexColors[i].ToArgb()]);
            }
            values = new_List;
            // max and min come from surviving vertices only.
            max = new_List.Max();
            min = new_List.Min();
        }
        /// <summary>
        /// Unlike the first overload, this one overwrites existing colours instead of adding them.
        /// The mesh must already carry one colour per vertex, or nothing is tagged and values
        /// becomes empty.
        /// </summary>
        public void DeleteUselessData(ref Mesh mesh, ref IList<double> values)
        {
            List<double> new_List = new List<double>();
            for (int i = 0; i < mesh.VertexColors.Count; i++)
            {
                mesh.VertexColors[i] = Color.FromArgb(i);
            }
            mesh.Vertices.CullUnused();
            for (int i = 0; i < mesh.VertexColors.Count; i++)
            {
                new_List.Add(values[mesh.VertexColors[i].ToArgb()]);
            }
            values = new_List;
        }
        /// <summary>
        /// Same index-tag remap as the other overloads, applied to two value lists at once. The
        /// mesh must already have one colour per vertex, and both lists need an entry for every
        /// original vertex index.
        /// </summary>
        public void DeleteUselessData(ref Mesh mesh, ref IList<double> Values1, ref IList<double> Values2)
        {
            List<double> new_List1 = new List<double>();
            List<double> new_List2 = new List<double>();
            for (int i = 0; i < mesh.VertexColors.Count; i++)
            {
                mesh.VertexColors[i] = Color.FromArgb(i);
            }
            mesh.Vertices.CullUnused();
            for (int i = 0; i < mesh.VertexColors.Count; i++)
            {
                new_List1.Add(Values1[mesh.VertexColors[i].ToArgb()]);
                new_List2.Add(Values2[mesh.VertexColors[i].ToArgb()]);
            }
            Values1 = new_List1;
            Values2 = new_List2;
        }
        /// <summary>
        /// One legend block: its screen rectangle and fill colour, both fixed at construction.
        /// </summary>
        internal class ColorSwatch
        {
            internal Rectangle bounds;
            internal Color fillColor;
            internal ColorSwatch(Rectangle rect, Color color)
            {
                bounds = rect;
                fillColor = color;
            }
        }
        /// <summary>
        /// One legend text: its screen position and the string drawn there.
        /// </summary>
        internal class ScaleLabel
        {
            internal Point2d location;
            internal string text;
            internal ScaleLabel(Point2d point, string label)
            {
                location = point;
                text = label;
            }
        }
        /// <summary>
        /// Blends c0 to c1 linearly per channel as val moves from min to max, ignoring alpha.
        /// Values above max are clamped, and Convert.ToInt32 rounds halves to even. Example: val
        /// 0.6 over 0.5..0.75 from (0,255,0) to (255,255,0) gives red 204.
        /// </summary>
        private Color InterpolateColor(double val, double min, double max, Color c0, Color c1)
        {
            //初始色值
            int R0 = c0.R;
            int G0 = c0.G;
            int B0 = c0.B;
            //比较差值
            int R_Distance = c1.R - c0.R;
            int G_Distance = c1.G - c0.G;
            int B_Distance = c1.B - c0.B;

            // A zero-width range makes the division below non-finite, so callers pass ranges with
            // max above min.
            double minmaxdistance = max - min;
            //色彩max不能超过值max
            val = val > max ? max : val;

            //求最终值
            return Color.FromArgb(R0 + Convert.ToInt32((val - min) / minmaxdistance * R_Distance),
                                  G0 + Convert.ToInt32((val - min) / minmaxdistance * G_Distance),
                                  B0 + Convert.ToInt32((val - min) / minmaxdistance * B_Distance));
        }

        /// <summary>
        /// Sorting makes the key ignore winding and starting vertex. Example: (7,2,5) and (5,7,2)
        /// both become "2,5,7". Only A, B and C are read, so it suits triangle faces.
        /// </summary>
        private static string Round_S(MeshFace meshFace)
        {
            List<int> list = new List<int>() { meshFace.A, meshFace.B, meshFace.C };
            list.Sort();
            return list[0] + "," + list[1] + "," + list[2];
        }
        //将XYZ导入的数据值转化为Value值
        private static List<double> ToMagnitudes(List<double> ux, List<double> uy, List<double> uz)
        {
            // Pairs the three lists by index; uy and uz need at least as many entries as ux.
            List<double> list = new List<double>();
            for (int i = 0; i < ux.Count; i++)
            {
                list.Add(new Vector3d(ux[i], uy[i], uz[i]).Length);
            }
            return list;
        }
    }
}
