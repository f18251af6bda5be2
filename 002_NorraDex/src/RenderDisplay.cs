/*
 * Shaded-preview component: each solve flattens the geometry tree on input 0, keeps whatever
 * converts to a mesh or a brep in two lists, and reads the wireframe toggle. DrawViewportMeshes
 * then paints those lists and grows the box that ClippingBox reports. The lists and the toggle are
 * the only state shared between solving and drawing, so the viewport shows the result of the
 * latest solve. Being abstract, the class leaves the component name and category to its
 * subclasses.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System.Collections.Generic;
using System.Drawing;

namespace NorraDex
{
    public abstract class RenderDisplay : Attribute.Ameba_Component
    {
        /// <summary>
        /// Subclasses supply the name and category. The two lists are created once here and then
        /// reused: every solve clears them instead of reallocating.
        /// </summary>
        protected RenderDisplay(string name, string category)
            : base(name, "Render", "Previews meshes and breps shaded", category, "Display Option")
        {
            rhmesh = new List<Rhino.Geometry.Mesh>();
            rhbrep = new List<Rhino.Geometry.Brep>();
        }

        /// <summary>
        /// Geometry kept by the last solve for drawing. A value goes into at most one of the two
        /// lists, and mesh conversion is tried first.
        /// </summary>
        List<Rhino.Geometry.Mesh> rhmesh;
        List<Rhino.Geometry.Brep> rhbrep;
        /// <summary>
        /// Overwritten from input 1 on each solve, and that input defaults to true. This false only
        /// applies before the first solve or when reading the input fails.
        /// </summary>
        bool switchWire = false;
        /// <summary>
        /// Union of the bounding boxes drawn in the latest DrawViewportMeshes pass; it stays Unset
        /// when nothing was drawn.
        /// </summary>
        Rhino.Geometry.BoundingBox clippingBox;

        //入力設定
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Tree access accepts any data structure, but SolveInstance flattens it, so branch
            // paths play no part in the preview.
            pManager.AddGeometryParameter("メッシュと立体どちらでも可",
                "G", "ここに表示したいものを入力", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("ワイヤフレーム表示",
    "ワイヤフレーム表示", "ここに表示したいものを入力", GH_ParamAccess.item, true);
        }
        //出力設定
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Emptying both lists first means geometry from an earlier solve never lingers, and an
            // early return leaves nothing to draw.
            rhmesh.Clear();
            rhbrep.Clear();

            // If the tree cannot be read, the method stops with both lists empty and switchWire
            // unchanged.
            if (!DA.GetDataTree(0, out GH_Structure<IGH_GeometricGoo> gem)) return;
            else
            {
                    foreach (var g in gem.FlattenData())
                    {
                        // The mesh test runs first with Primary conversion, so values that already
                        // are meshes go to rhmesh. Only when that fails is a brep tried, with both
                        // primary and secondary conversion. A value matching neither, such as a
                        // curve, is dropped without a message.
                        Rhino.Geometry.Mesh rhMesh = null;
                        Rhino.Geometry.Brep rhBrep = null;
                        //メッシュ検索
                        if (GH_Convert.ToMesh(g, ref rhMesh, GH_Conversion.Primary))
                        {
                            // Unifying face orientation before recomputing vertex normals gives
                            // consistent shading on meshes whose faces were oriented differently.
                            rhMesh.UnifyNormals();
                            rhMesh.Normals.ComputeNormals();
                            rhmesh.Add(rhMesh);
                        }
                        //立体検索
                        else if (GH_Convert.ToBrep(g, ref rhBrep, GH_Conversion.Both))
                        {
                        rhbrep.Add(rhBrep);
                }
                    }

            // The return value is ignored, so on failure switchWire keeps its previous value.
            DA.GetData(1, ref switchWire);
                 
        }
            
        }
        protected override Bitmap Icon
        {
            get
            {
                return SolverIcons.IconResources.GetRenderDisplayBitmap();
            }
        }
        public override Bitmap Icon_64x64
        {
            get
            {
                return SolverIcons.IconResources.GetRenderDisplayBitmap64();
            }
        }

        /// <summary>
        /// プレビュー
        /// </summary>
        /// <param name="args"></param>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Starting from Unset lets Union begin fresh, because a union with Unset yields the
            // other box. For example, boxes (0,0,0)-(1,1,1) and (2,0,0)-(3,1,1) end as
            // (0,0,0)-(3,1,1).
            clippingBox = Rhino.Geometry.BoundingBox.Unset;

            // With nothing connected to input 0, nothing is drawn and the box stays Unset, even if
            // the lists still hold geometry.
            if (Params.Input[0].SourceCount != 0)
            {

                foreach (var rhe in rhmesh)
                {
                    // Unselected geometry uses the document's default material and black wires.
                    // When the component is selected, the selection colour at 0.5 transparency and
                    // dark green wires are used instead.
                    if (!Attributes.Selected)
                    {
                        args.Display.DrawMeshShaded(rhe, new Rhino.Display.DisplayMaterial(Rhino.DocObjects.Material.DefaultMaterial));
                        if (switchWire)
                        {
                            args.Display.DrawMeshWires(rhe, Color.Black, 1);
                        }
                        clippingBox.Union(rhe.GetBoundingBox(false));
                    }
                    else
                    {
                        args.Display.DrawMeshShaded(rhe, new Rhino.Display.DisplayMaterial(args.WireColour_Selected, 0.5));
                        if (switchWire)
                        {
                            args.Display.DrawMeshWires(rhe, Color.DarkGreen, 1);
                        }
                        clippingBox.Union(rhe.GetBoundingBox(false));
                    }
                }

                // Breps follow the same selection, wire and bounding-box rules as the meshes
                // above.
                foreach (var rhe in rhbrep)
                {
                    if (!Attributes.Selected)
                    {
                        args.Display.DrawBrepShaded(rhe, new Rhino.Display.DisplayMaterial(Rhino.DocObjects.Material.DefaultMaterial));
                        if (switchWire)
                        {
                            args.Display.DrawBrepWires(rhe, Color.Black, 1);
                        }
                        clippingBox.Union(rhe.GetBoundingBox(false));
                    }
                    else
                    {
                        args.Display.DrawBrepShaded(rhe, new Rhino.Display.DisplayMaterial(args.WireColour_Selected, 0.5));
                        if (switchWire)
                        {
                            args.Display.DrawBrepWires(rhe, Color.DarkGreen, 1);
                        }
                        clippingBox.Union(rhe.GetBoundingBox(false));
                    }
                }
            }
        }
        /// <summary>
        /// カメラから切れると表示が消える判定
        /// </summary>
        public override Rhino.Geometry.BoundingBox ClippingBox => clippingBox;

        /// <summary>
        /// オフライン用ヘルプ(形式：相対パス)
        /// </summary>
        protected override string HelpPath_zh => "";
        protected override string HelpPath_en => null;
    }
}
